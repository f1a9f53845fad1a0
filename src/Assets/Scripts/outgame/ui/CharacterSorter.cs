/*
 * Orders heroes, character table rows and hero shop entries by tier ascending and then by
 * character ID ascending. Each public method turns its input into CharacterTableData rows, has
 * get_sort produce the ordered list of character IDs, and maps those IDs back to the caller's item
 * type. get_sort groups rows by Tier_ and uses the two shared comparer instances.
 */
using System.Collections.Generic;


public static class CharacterSorter
{
    /// <summary>
    /// The dictionary is read back by character ID, so its keys must be the heroes' char_id_
    /// values; a missing key throws.
    /// </summary>
    public static List<NetHeroInfo> get_sorted_own_hero_list( Dictionary<int, NetHeroInfo> _Dic_hero )
    {
        var list_char_info = new List<CharacterTableData>();
        var list_hero_info = new List<NetHeroInfo>();
        foreach( var hero in _Dic_hero.Values )
        {
            list_char_info.Add( JsonTableMgr.inst_.FindCharacterByID( hero.char_id_ ) );
        }

        var list_keys = get_sort( list_char_info );
        foreach(var key in list_keys )
        {
            list_hero_info.Add( _Dic_hero[ key ] );
        }

        return list_hero_info;
    }


    public static List<CharacterTableData> get_sorted_hero_list( List<CharacterTableData> _character_tables )
    {
        var temp_remove_notuse = new List<CharacterTableData>();
        var owned_hero_datas = new List<CharacterTableData>();
        var unowned_hero_datas = new List<CharacterTableData>();

        var hero_infos = NetDataMgr.Instance.Dic_HeroInfo_;

        // Rows with ViewType_ 0 are dropped, ViewType_ 2 rows go last, and the rest are split by
        // whether the player owns that character.
        foreach( var data in _character_tables )
        {
            // 숨김, 미구현은 제외
            if( 0 == data.ViewType_ )
            {
                continue;
            }

            // 사용 불가 팀
            if( 2 == data.ViewType_ )
            {
                temp_remove_notuse.Add( data );
                continue;
            }

            if( false == hero_infos.ContainsKey( data.CharacterID_ ) )
            {
                unowned_hero_datas.Add( data );
                continue;
            }

            owned_hero_datas.Add( data );
        }

        var sorted_keys = new List<int>();
        // Each group is sorted on its own, so owned heroes come before unowned ones, then
        // ViewType_ 2 rows, whatever their tiers.
        sorted_keys.AddRange( get_sort( owned_hero_datas ).GetRange( 0, owned_hero_datas.Count ) );
        sorted_keys.AddRange( get_sort( unowned_hero_datas ).GetRange( 0, unowned_hero_datas.Count ) );
        sorted_keys.AddRange( get_sort( temp_remove_notuse ).GetRange( 0, temp_remove_notuse.Count ) );

        var final_hero_datas = new List<CharacterTableData>();
        foreach( var char_id in sorted_keys )
        {
            final_hero_datas.Add( JsonTableMgr.inst_.FindCharacterByID( char_id ) );
        }

        return final_hero_datas;
    }


    public static List<ShopTableData> get_sorted_shop_datas( List<ShopTableData> _hero_shop_list )
    {
        var char_datas = new List<CharacterTableData>();
        var sorted_datas = new List<ShopTableData>();
        foreach(var data in _hero_shop_list)
        {
            sorted_datas.Add( data );
            char_datas.Add( JsonTableMgr.inst_.FindCharacterByID(data.ItemID_ ) );
        }

        var sorted_char_ids = new List<int>();
        sorted_char_ids.AddRange( get_sort( char_datas ).GetRange( 0, char_datas.Count ) );

        var sorted_shop_datas = new List<ShopTableData>();
        foreach(var char_id in sorted_char_ids)
        {
            // Removing the matched entry from the working copy means two shop entries for the same
            // character are each placed once, instead of the first one being added twice.
            foreach(var shop_data in sorted_datas)
            {
                if(char_id == shop_data.ItemID_)
                {
                    sorted_shop_datas.Add( shop_data );
                    sorted_datas.Remove( shop_data );
                    break;
                }
            }
        }

        return sorted_shop_datas;
    }




    /// <summary>
    /// Sorts the caller's list in place, then returns IDs by tier and then by ID: rows (tier 2, id
    /// 30), (1, 50), (1, 10) give [10, 50, 30]. Tier_ must be 1 to 5, since Tier_ - 1 indexes five
    /// buckets.
    /// </summary>
    private static List<int> get_sort(List<CharacterTableData> _target )
    {
        var tier_arraies = new List<List<int>>();
        var tmp_list = new List<int>();

        for( var k = 0; k < 5; ++k )
        {
            tier_arraies.Add( new List<int>() );
        }

        // 티어에 따라 소팅
        _target.Sort( tier_sorter_ );
        foreach(var each in _target)
        {
            tier_arraies[each.Tier_ - 1].Add( each.CharacterID_ );
        }

        // 리스트 순회
        foreach(var target in tier_arraies)
        {
            // Sorting each bucket by ID makes the order deterministic even though List.Sort by
            // tier is not stable.
            target.Sort( id_sorter_ );

            if(0 < target.Count)
            {
                tmp_list.AddRange( target.GetRange( 0, target.Count ) );
            }
        }

        return tmp_list;
    }

    /// <summary>
    /// Shared comparer instances, created once and reused by every call.
    /// </summary>
    private static TierSorter tier_sorter_ = new TierSorter();
    private static IDSorter id_sorter_ = new IDSorter();

    private class TierSorter : IComparer<CharacterTableData>
    {
        public int Compare(CharacterTableData x, CharacterTableData y)
        {
            if(x.Tier_ < y.Tier_)
            {
                return -1;
            }

            if(x.Tier_ > y.Tier_)
            {
                return 1;
            }
            
            return 0;
        }
    }


    private class IDSorter : IComparer<int>
    {
        public int Compare(int x, int y)
        {
            if(x < y)
            {
                return -1;
            }

            if(x > y)
            {
                return 1;
            }

            return 0;
        }
    }
}
