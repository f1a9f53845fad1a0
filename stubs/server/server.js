// Stand-in for the game's servers: the table CDN (config and table files), the web API (the `pg`
// pages the client sends) and the realtime server. Users are kept in memory by gsn; tables are read
// from the client's own table files. Loopback only.
//   PORT         the port (default 8080)
//   CONFIG_FILE  the config values (default config.json beside this file), read on each request
'use strict';
const http = require('http');
const fs = require('fs');
const path = require('path');
const querystring = require('querystring');

const PORT = parseInt(process.env.PORT || '8080', 10);
const CONFIG_FILE = process.env.CONFIG_FILE || path.join(__dirname, 'config.json');
const TABLE_DIR = path.join(__dirname, '..', '..', 'src', 'Assets', 'Resources', 'JsonRes');
const TABLE_NAMES = ['BattleModeTable', 'BulletTypeTable', 'ChestCharacterRateTable', 'CharacterTable', 'CharacterUpgradeTable',
  'CommonTable', 'ChestTable', 'ClanAttendRewardTable', 'ClanLevelTable', 'EventRewardTable', 'EventTable', 'IngameRewardTable',
  'LeagueRewardTable', 'LeagueTable', 'PackageItemTable', 'PackageListTable', 'PostMessageTable', 'QuestTable', 'QuestRewardTable',
  'RandomNicknameTable', 'ShopTable', 'ShotTypeTable', 'TipMessageTable', 'UserLevelTable', 'ResetTimingTable', 'StringTable'];

const tables = {};
function table(name) {
  if (!tables[name]) tables[name] = JSON.parse(fs.readFileSync(path.join(TABLE_DIR, 'JSON' + name + '.json'), 'utf8'));
  return tables[name];
}

// ------------------------------------------------------------------ users
const users = {};          // gsn -> user
const members = {};        // memberId -> gsn
let next_gsn = 100001;

function new_user(member_id, country) {
  const common = table('CommonTable')[0];
  const gsn = String(next_gsn++);
  const user = {
    gsn, country, member_id,
    nick: 'Guest' + gsn, level: 1, exp: 0,
    gold: common.TutoReward_Gold, jewel: common.TutoReward_Jewel,
    trophy: 0, heroes: {},
  };
  for (const id of [common.TutoReward_Char_1, common.TutoReward_Char_2])
    user.heroes[id] = { char_id: id, stone: 0, health_lv: 1, primary_lv: 1, super_lv: 1 };
  user.rep_hero = common.TutoReward_Char_1;
  user.league = table('LeagueTable')[0].LeagueID;
  user.post_cnt = 0; user.trophy_max = 0; user.win_sum = 0; user.league_flag = 0;
  user.chests = { 1: free_chest(), 2: play_chest() };
  for (let slot = 3; slot <= 6; ++slot) user.chests[slot] = { chest_id: 0, complete_type: 0, complete_value: '' };
  user.chests[3].chest_id = table('ChestTable')[0].ChestID;   // the first chest, locked: the chest tutorial unlocks it
  user.free_ad_opens = 0;
  user.posts = [];
  user.booster_max = 1000; user.booster_left = 1000; user.bought_packages = [];
  user.modes = {};
  for (const mode of table('BattleModeTable')) user.modes[mode.ModeID] = { bonus_gold: 0 };
  users[gsn] = user;
  members[member_id] = gsn;
  return user;
}

// times the client reads as UTC, in its 14-digit form (yyyyMMddHHmmss)
function time14(date) { return date.toISOString().replace(/[-:T]/g, '').slice(0, 14); }

// the free chest opens after the chest table's OpenTime (minutes)
function free_chest() {
  const chest = table('ChestTable')[0];
  return { chest_id: chest.ChestID, complete_type: 1, complete_value: time14(new Date(Date.now() + chest.OpenTime * 60000)) };
}

// the play chest (ChestType 2) opens after OpenTime games
function play_chest() {
  return { chest_id: table('ChestTable').find((c) => c.ChestType === 2).ChestID, complete_type: 2, complete_value: 0 };
}

function parse14(s) {
  return new Date(Date.UTC(+s.slice(0, 4), +s.slice(4, 6) - 1, +s.slice(6, 8), +s.slice(8, 10), +s.slice(10, 12), +s.slice(12, 14)));
}

function rand_int(min, max) { return min + Math.floor(Math.random() * (max - min + 1)); }

// rates are out of 10000
function chance(rate) { return Math.random() * 10000 < rate; }

function pick_weighted(rows, weight) {
  let total = rows.reduce((sum, r) => sum + weight(r), 0);
  let roll = Math.random() * total;
  for (const r of rows) if ((roll -= weight(r)) < 0) return r;
  return rows[rows.length - 1];
}

function add_hero_stone(user, id, count) {
  if (!user.heroes[id]) user.heroes[id] = { char_id: id, stone: 0, health_lv: 1, primary_lv: 1, super_lv: 1 };
  user.heroes[id].stone += count;
}

// a chest's reward rolled from ChestTable and ChestCharacterRateTable, given to the user; the fields the chest sequence reads
function open_chest_reward(user, chest_id) {
  const chest = table('ChestTable').find((c) => c.ChestID === chest_id);
  const gold = chance(chest.GetGoldRate) ? rand_int(chest.Gold_Min, chest.Gold_Max) : 0;
  const jewel = chance(chest.GetJewelRate) ? rand_int(chest.Jewel_Min, chest.Jewel_Max) : 0;
  user.gold += gold; user.jewel += jewel;
  const heroes = table('CharacterTable');
  const rates = table('ChestCharacterRateTable').filter((r) => r.ChestID === chest_id);
  const cards = {};
  ['CommonCard', 'RareCard', 'EpicCard', 'LegendCard'].forEach((grade, tier) => {
    const count = chance(chest[grade + '_Rate']) ? rand_int(chest[grade + '_Min'], chest[grade + '_Max']) : 0;
    const pool = rates.filter((r) => (heroes.find((h) => h.CharacterID === r.CharacterID) || {}).Tier === tier + 1);
    if (count <= 0 || pool.length === 0) return;
    const id = pick_weighted(pool, (r) => r.DropRate).CharacterID;
    cards[id] = (cards[id] || 0) + count;
  });
  let seq = Date.now();
  const card = Object.keys(cards).map((id) => {
    add_hero_stone(user, +id, cards[id]);
    return { id: String(id), count: String(cards[id]), curCount: String(user.heroes[id].stone), cSeq: String(++seq) };
  });
  return { gold: String(gold), curGold: String(user.gold), gSeq: String(++seq), jewel: String(jewel), curJewel: String(user.jewel), jSeq: String(++seq), card };
}

// the next reset of a battle mode's bonus gold: the mode's CriteriaTime (UTC, HHmmss) every BonusGoldResetTerm hours
function mode_refresh_time(mode) {
  const c = mode.CriteriaTime;
  const now = new Date();
  const next = new Date(Date.UTC(now.getUTCFullYear(), now.getUTCMonth(), now.getUTCDate(), +c.slice(0, 2), +c.slice(2, 4), +c.slice(4, 6)));
  while (next <= now) next.setUTCHours(next.getUTCHours() + mode.BonusGoldResetTerm);
  return time14(next);
}

function user_info(user) {
  const total_exp = user.exp;
  return {
    nickname: user.nick, rep_hero: user.rep_hero, grade: user.league, level: user.level, gold: user.gold, jewel: user.jewel,
    exp: total_exp, post_cnt: user.posts.length, trophy_max: user.trophy_max, trophy_sum: user.trophy, win_sum: user.win_sum,
    achievement_cnt: achievements(user).filter((a) => a.status === '1').length,
    quest_cnt: daily_quests(user).filter((q) => q.status === '1').length, league_flag: user.league_flag,
  };
}

function country_of(offset_minutes) {
  return { '540': 'KR', '480': 'TW', '180': 'RU', '0': 'GB' }[String(Math.round(Number(offset_minutes) || 0))] || 'US';
}

// ------------------------------------------------------------------ web API pages
const pages = {
  check_login(req) {
    let user = users[req.gsn] || (members[req.memberId] && users[members[req.memberId]]);
    if (!user) user = new_user(req.memberId || '', country_of(req.timezone_offset));
    return ok({ gsn: user.gsn, country: user.country });
  },
  check_lobby(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    settle_league();
    return ok({
      user_info: user_info(user),
      chest_info: Object.keys(user.chests).map((slot) => ({ slot_id: +slot, ...user.chests[slot] })),
      battle_mode: table('BattleModeTable').map((mode) => ({
        modeId: mode.ModeID, bonusGold: user.modes[mode.ModeID].bonus_gold, init_time: mode_refresh_time(mode),
      })),
    });
  },
  shop_getshopinfo(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    return ok({ purchase: user.bought_packages.map(String), booster_gold_max: String(user.booster_max), booster_gold: String(user.booster_left) });
  },
  ranking_weekly(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    // ranked by trophies; the week ends next Monday 00:00 UTC
    const ranked = Object.values(users).sort((a, b) => b.trophy - a.trophy || a.gsn.localeCompare(b.gsn));
    const now = new Date();
    const next = new Date(Date.UTC(now.getUTCFullYear(), now.getUTCMonth(), now.getUTCDate() + ((8 - now.getUTCDay()) % 7 || 7)));
    return ok({
      next_ranking: time14(next), my_icon: String(user.rep_hero), my_nickname: user.nick,
      my_rank: String(ranked.indexOf(user) + 1), my_score: String(user.trophy),
      rank: ranked.slice(0, 100).map((u, i) => ({ rank: String(i + 1), gsn: u.gsn, icon: String(u.rep_hero), nickname: u.nick, score: String(u.trophy) })),
    });
  },
  character_getlist(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const ids = req.char_id && req.char_id !== '0' ? [+req.char_id] : Object.keys(user.heroes).map(Number);
    return ok({
      characterList: ids.filter((id) => user.heroes[id]).map((id) => {
        const h = user.heroes[id];
        return JSON.stringify({ char_id: h.char_id, char_lv: hero_level(h), skin_id: 0, trophy: h.trophy || 0, stone: h.stone,
          health_lv: h.health_lv, primary_lv: h.primary_lv, super_lv: h.super_lv });
      }),
    });
  },
};

Object.assign(pages, {
  chest_unlock(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const slot = user.chests[req.slot_id];
    if (!slot || +req.slot_id < 3 || slot.chest_id <= 0 || slot.complete_type !== 0) return fail(ERR_STATE);
    if (Object.keys(user.chests).some((id) => +id >= 3 && user.chests[id].complete_type === 1 && parse14(user.chests[id].complete_value) > new Date())) return fail(ERR_STATE);
    const chest = table('ChestTable').find((c) => c.ChestID === slot.chest_id);
    slot.complete_type = 1;
    slot.complete_value = time14(new Date(Date.now() + chest.OpenTime * 60000));
    return ok({ slot_id: req.slot_id, chest_id: String(slot.chest_id), completeValue: slot.complete_value });
  },
  chest_adtime(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const slot = user.chests[req.slot_id];
    if (!slot || slot.complete_type !== 1 || slot.ad_cut) return fail(ERR_STATE);
    slot.ad_cut = true;
    const cut = table('CommonTable')[0].AdChestTimeCut * 60000;
    slot.complete_value = time14(new Date(Math.max(Date.now(), parse14(slot.complete_value).getTime() - cut)));
    return ok({ slot_id: req.slot_id, completeValue: slot.complete_value });
  },
  chest_open(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const id = +req.slot_id;
    const slot = user.chests[id];
    if (!slot || slot.chest_id <= 0) return fail(ERR_STATE);
    const chest = table('ChestTable').find((c) => c.ChestID === slot.chest_id);
    const now = new Date();
    const time_over = slot.complete_type === 1 && parse14(slot.complete_value) <= now;
    if (req.nowYN === 'Y' && id >= 3) {
      // opened now for jewels: a locked chest by its open time, a running one by the minutes left
      const cost = slot.complete_type === 0 ? Math.max(1, Math.floor(chest.OpenTime / 10))
        : Math.floor(Math.max(0, parse14(slot.complete_value) - now) / 600000) + 1;
      if (user.jewel < cost) return fail(ERR_MONEY);
      user.jewel -= cost;
    } else if (!(time_over || (id === 1 && slot.complete_type === 3) || (id === 2 && slot.complete_value >= chest.OpenTime))) {
      return fail(ERR_STATE);
    }
    const reward = open_chest_reward(user, slot.chest_id);
    count(user, 4, 1);
    let ad = 0;
    if (id === 1) {
      // the free chest comes back after its time, or, by CommonTable's rate and count, at once for an ad
      const common = table('CommonTable')[0];
      if (slot.complete_type === 3) ++user.free_ad_opens;
      ad = user.free_ad_opens < common.FreeChestAdOpenCount && Math.random() * 100 < common.FreeChestAdOpenRate ? 1 : 0;
      user.chests[1] = ad ? { chest_id: slot.chest_id, complete_type: 3, complete_value: '' } : free_chest();
    } else if (id === 2) {
      user.chests[2] = play_chest();
    } else {
      user.chests[id] = { chest_id: 0, complete_type: 0, complete_value: '' };
    }
    return ok({ slot_id: String(id), chest_id: String(user.chests[id].chest_id), ad: String(ad), ...reward });
  },
});

// ShopTable's MoneyType: 5 gold, 6 jewels (1 is the store's real money: not sold here)
const MONEY_FIELD = { 5: 'gold', 6: 'jewel' };

Object.assign(pages, {
  shop_buyitem(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const product = table('ShopTable').find((p) => p.ProductID === +req.product_id);
    const money = product && MONEY_FIELD[product.MoneyType];
    if (!money || !product.IsActive) return fail(ERR_STATE);
    if (user[money] < product.Price) return fail(ERR_MONEY);
    user[money] -= product.Price;
    const answer = { remain_value: String(user[money]), item_id: String(product.ItemID), item_count: String(product.ItemCount) };
    if (product.ProductID === GOLD_DOUBLER_ID) { user.booster_max += product.ItemCount; user.booster_left += product.ItemCount; }
    else if (product.ItemType === 1) add_hero_stone(user, product.ItemID, product.ItemCount);
    else if (product.ItemType === 5) user.gold += product.ItemCount;
    else if (product.ItemType === 6) user.jewel += product.ItemCount;
    else if (product.ItemType === 2) return ok({ ...answer, ...open_chest_reward(user, product.ItemID) });
    return ok(answer);
  },
});

// a hero's level: its lowest stat level (NetDataMgr.GetLowestHeroLevel)
function hero_level(h) { return Math.min(h.health_lv, h.primary_lv, h.super_lv); }

const SKILL_FIELDS = ['health_lv', 'primary_lv', 'super_lv'];   // skill_type 0 health, 1 primary, 2 super

Object.assign(pages, {
  character_upgradeskill(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const hero = user.heroes[req.char_id];
    const field = SKILL_FIELDS[+req.skill_type];
    if (!hero || !field) return fail(ERR_STATE);
    const tier = table('CharacterTable').find((c) => c.CharacterID === hero.char_id).Tier;
    // the cost of reaching a level stands in that level's row
    const next = table('CharacterUpgradeTable').find((u) => u.Tier === tier && u.Level === hero[field] + 1);
    if (!next) return fail(ERR_STATE);
    if (user.gold < next.Upgrade_Gold || hero.stone < next.Upgrade_HeroStone) return fail(ERR_MONEY);
    user.gold -= next.Upgrade_Gold;
    hero.stone -= next.Upgrade_HeroStone;
    hero[field] += 1;
    return ok({ char_id: String(hero.char_id), remain_value: String(user.gold), remain_stone: String(hero.stone),
      char_lv: String(hero_level(hero)), skill_type: String(req.skill_type), skill_value: String(hero[field]) });
  },
});

Object.assign(pages, {
  // a battle mode's entry fee (BattleModeTable EntryFeeType 5 gold, 6 jewels), taken before the game
  game_entryfee(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const mode = table('BattleModeTable').find((m) => m.ModeID === +req.mode);
    if (!mode) return fail(ERR_STATE);
    const money = MONEY_FIELD[mode.EntryFeeType];
    if (money) {
      if (user[money] < mode.EntryFee) return fail(ERR_MONEY);
      user[money] -= mode.EntryFee;
    }
    return ok({ mode: String(mode.ModeID), curMoneyType: String(mode.EntryFeeType), curMoney: String(money ? user[money] : 0) });
  },
});

// ------------------------------------------------------------------ profile, mailbox, coupons
let next_post = 1;

// a mail to the user: PostMessageTable's message (locale_id) with its attachments [{item_type, item_id, item_cnt}]
function send_post(user, locale_id, items) {
  const now = new Date();
  user.posts.push({ post_seq: next_post++, locale_id, send_date: time14(now), expire_date: time14(new Date(now.getTime() + 7 * 86400000)),
    state: 0, items: items.map((i) => ({ item_type: i.item_type, item_id: i.item_id || 0, item_cnt: i.item_cnt })) });
}

// gives an item; the fields of receiveList
function give_item(user, item) {
  const got = { item_type: String(item.item_type), item_id: String(item.item_id) };
  if (item.item_type === 5) { user.gold += item.item_cnt; got.item_curCnt = String(user.gold); }
  else if (item.item_type === 6) { user.jewel += item.item_cnt; got.item_curCnt = String(user.jewel); }
  else if (item.item_type === 1) { add_hero_stone(user, item.item_id, item.item_cnt); got.item_curCnt = String(user.heroes[item.item_id].stone); }
  else if (item.item_type === 2) { got.item_chest = open_chest_reward(user, item.item_id); got.item_curCnt = '0'; }
  return got;
}

function nick_error(user, nick) {
  // the client's own checks (1 to 12 characters, no SQL), and no two users with one name
  if (!nick || nick.length > 12 || /['";\\]|--|\/\*|\*\//.test(nick)) return ERR_NICK_RULE;
  if (Object.values(users).some((u) => u !== user && u.nick === nick)) return ERR_NICK_USED;
  return 0;
}

const POST_COUPON_ID = 3;
const POST_LEAGUE_ID = 4;

Object.assign(pages, {
  profile_imageupdate(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    if (!user.heroes[req.rep_hero]) return fail(ERR_STATE);
    user.rep_hero = +req.rep_hero;
    return ok({ rep_hero: String(user.rep_hero) });
  },
  // the tutorial's free nickname
  user_nickupdate(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const error = nick_error(user, req.nickname);
    if (error) return fail(error);
    user.nick = req.nickname;
    return ok({ nick: user.nick });
  },
  // a nickname change, priced by ShopTable's nickname product (category 6)
  shop_nickupdate(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const product = table('ShopTable').find((p) => p.Category === 6);
    const money = MONEY_FIELD[product.MoneyType];
    if (user[money] < product.Price) return fail(ERR_MONEY);
    const error = nick_error(user, req.nickname);
    if (error) return fail(error);
    user[money] -= product.Price;
    user.nick = req.nickname;
    return ok({ curMoneyType: String(product.MoneyType), curMoney: String(user[money]), nick: user.nick });
  },
  post_getpostlist(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const count = +req.list_item_cnt || 100, page = Math.max(1, +req.cur_page || 1);
    return ok({ total_cnt: String(user.posts.length), post: user.posts.slice((page - 1) * count, page * count).map((p) => ({
      post_seq: String(p.post_seq), locale_id: String(p.locale_id), title: '', contents: '', send_date: p.send_date, expire_date: p.expire_date,
      state: String(p.state), attachlist: p.items.map((i) => ({ item_id: String(i.item_id), item_type: String(i.item_type), item_cnt: String(i.item_cnt) })),
    })) });
  },
  post_read(req) {
    const user = users[req.gsn];
    const post = user && user.posts.find((p) => p.post_seq === +req.post_seq);
    if (!post) return fail(ERR_STATE);
    post.state = 1;
    return ok({ post_seq: String(post.post_seq), state: '1' });
  },
  post_receive(req) {
    const user = users[req.gsn];
    const post = user && user.posts.find((p) => p.post_seq === +req.post_seq);
    if (!post || post.items.length === 0) return fail(ERR_STATE);
    user.posts = user.posts.filter((p) => p !== post);
    return ok({ receiveList: post.items.map((i) => give_item(user, i)) });
  },
  post_postdelete(req) {
    const user = users[req.gsn];
    const post = user && user.posts.find((p) => p.post_seq === +req.post_seq);
    if (!post || post.items.length > 0) return fail(ERR_STATE);
    user.posts = user.posts.filter((p) => p !== post);
    return ok({ post_seq: String(post.post_seq) });
  },
  // the config's coupon codes, each once per user: its items (or only a message) go to the mailbox
  coupon_get(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const coupons = JSON.parse(fs.readFileSync(CONFIG_FILE, 'utf8')).coupons || {};
    const code = String(req.coupon || '').trim().toUpperCase();
    if (!Object.prototype.hasOwnProperty.call(coupons, code)) return fail(ERR_COUPON_UNKNOWN);
    user.coupons = user.coupons || [];
    if (user.coupons.includes(code)) return fail(ERR_COUPON_USED);
    user.coupons.push(code);
    send_post(user, POST_COUPON_ID, coupons[code]);
    return ok({ coupon: code, post_cnt: String(user.posts.length) });
  },
});

// ------------------------------------------------------------------ league
// The week ends at the config's league_week_end ("YYYY-MM-DD HH:mm", UTC) and every 7 days after it,
// else each Monday 00:00 UTC. At its end each league is settled: the top PromoteRank go up, those
// below DemoteRank go down, LeagueRewardTable's chest is mailed, and check_lobby's league_flag is set.
const WEEK_MS = 7 * 86400000;
let settled_week_end = 0;

function league_week_end() {
  const set = JSON.parse(fs.readFileSync(CONFIG_FILE, 'utf8')).league_week_end;
  const now = Date.now();
  let end;
  if (set) end = Date.parse(set.replace(' ', 'T') + ':00Z');
  else { const d = new Date(); end = Date.UTC(d.getUTCFullYear(), d.getUTCMonth(), d.getUTCDate() + ((8 - d.getUTCDay()) % 7 || 7)); }
  return { set: !!set, last: end <= now ? end + Math.floor((now - end) / WEEK_MS) * WEEK_MS : end - WEEK_MS,
    next: end > now ? end : end + (Math.floor((now - end) / WEEK_MS) + 1) * WEEK_MS };
}

// the users of a league by trophies, ranked from 1
function league_ranking(league_id) {
  return Object.values(users).filter((u) => u.league === league_id).sort((a, b) => b.trophy - a.trophy || a.gsn.localeCompare(b.gsn))
    .map((u, i) => ({ rank: String(i + 1), gsn: u.gsn, icon: String(u.rep_hero), nickname: u.nick, score: String(u.trophy) }));
}

function settle_league() {
  // a week set by the config settles once its end is past; the default Monday weeks only those that end while the server runs
  const week = league_week_end(), end = week.last;
  if (end <= settled_week_end || end > Date.now() || (!week.set && end <= server_start)) return;
  settled_week_end = end;
  const rankings = table('LeagueTable').map((league) => [league, league_ranking(league.LeagueID)]);
  for (const [league, ranking] of rankings) {
    for (const row of ranking) {
      const user = users[row.gsn], rank = +row.rank;
      user.last_league = { league_id: String(league.LeagueID), pRank: String(league.PromoteRank), dRank: String(league.DemoteRank), rank: ranking };
      const reward = table('LeagueRewardTable').find((r) => r.LeagueID === league.LeagueID && r.MinRank <= rank && (r.MaxRank === 0 || rank <= r.MaxRank));
      if (reward) send_post(user, POST_LEAGUE_ID, [{ item_type: 2, item_id: reward.RewardChestID, item_cnt: 1 }]);
      if (league.PromoteLeagueID > 0 && rank <= league.PromoteRank) user.league = league.PromoteLeagueID;
      else if (league.DemoteLeagueID > 0 && league.DemoteRank > 0 && rank > league.DemoteRank) user.league = league.DemoteLeagueID;
      user.league_flag = 1;
    }
  }
  console.log('league settled', new Date(end).toISOString());
}

const server_start = Date.now();

Object.assign(pages, {
  league_list(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    settle_league();
    const league = table('LeagueTable').find((l) => l.LeagueID === user.league);
    return ok({ next_league: time14(new Date(league_week_end().next)), league_id: String(league.LeagueID),
      pRank: String(league.PromoteRank), dRank: String(league.DemoteRank), rank: league_ranking(league.LeagueID) });
  },
  // last week's league, once settled (the reward popup)
  league_weekly(req) {
    const user = users[req.gsn];
    if (!user || !user.last_league) return fail(ERR_STATE);
    user.league_flag = 0;
    return ok(user.last_league);
  },
  // the total ranking: all users by their best trophies
  ranking_list(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const ranked = Object.values(users).sort((a, b) => b.trophy_max - a.trophy_max || a.gsn.localeCompare(b.gsn));
    return ok({ my_icon: String(user.rep_hero), my_nickname: user.nick, my_rank: String(ranked.indexOf(user) + 1), my_score: String(user.trophy_max),
      rank: ranked.slice(0, 100).map((u, i) => ({ rank: String(i + 1), gsn: u.gsn, icon: String(u.rep_hero), nickname: u.nick, score: String(u.trophy_max) })) });
  },
});

// ------------------------------------------------------------------ game results
// the level that a total exp reaches: UserLevelTable's row L-1 holds the exp at the start of level L
function level_of(exp) {
  const rows = table('UserLevelTable');
  let level = 1;
  while (level < rows.length - 1 && exp >= rows[level].AccumulateExp) ++level;
  return level;
}

Object.assign(pages, {
  // a game's result (win 1, lose 2, draw 3): IngameRewardTable's exp, trophies, bonus gold (within what
  // the mode has left), MVP gold, the doubler's gold, a chest into a free slot, the entry fee's win bonus
  game_singleresult(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    // battle royale sends its rank: 1 the top (win) row, 2 to 4 the middle (draw) one, 5 and below the low (lose) one
    const mode_id = +req.mode, rank = +req.battle_rank || 0, win = rank > 0 ? (rank === 1 ? 1 : rank <= 4 ? 3 : 2) : +req.win || 2;
    const mode = table('BattleModeTable').find((m) => m.ModeID === mode_id);
    const row = table('IngameRewardTable').find((r) => r.IngameModeID === mode_id && r.IngameResult === win);
    if (!mode || !row) return fail(ERR_STATE);
    user.exp += row.GetExp;
    user.level = level_of(user.exp);
    user.trophy = Math.max(0, user.trophy + row.GetTrophy);
    user.trophy_max = Math.max(user.trophy_max, user.trophy);
    const hero = user.heroes[req.play_char_id];
    if (hero) hero.trophy = Math.max(0, (hero.trophy || 0) + row.GetTrophy);
    if (win === 1) ++user.win_sum;
    count(user, 1, 1);
    if (win === 1) count(user, 2, 1);
    const bonus = user.modes[mode_id];
    const win_gold = Math.max(0, Math.min(row.GetBonusGold, mode.BonusGold - bonus.bonus_gold));
    bonus.bonus_gold += win_gold;
    const mvp_gold = req.mvp === user.gsn ? row.GetMvpGold : 0;
    const booster_gold = Math.min(win_gold, user.booster_left);
    user.booster_left -= booster_gold;
    const fee = MONEY_FIELD[mode.EntryFeeType];
    const fee_bonus = fee ? row.GetEntryFee : 0;
    user.gold += win_gold + mvp_gold + booster_gold;
    if (fee) user[fee] += fee_bonus;
    // a chest by its rate, into the first empty slot (-1: the slots are full)
    let chest_receive = 0, chest_grade = 0;
    for (const k of [3, 2, 1]) {
      if (chest_grade || !chance(row['GetChestRate_' + k] * 100)) continue;
      const chest = table('ChestTable').find((c) => c.ChestID === row['GetChestID_' + k]);
      chest_grade = chest.ChestGrade;
      const slot = [3, 4, 5, 6].find((id) => user.chests[id].chest_id <= 0);
      chest_receive = slot ? slot : -1;
      if (slot) user.chests[slot] = { chest_id: chest.ChestID, complete_type: 0, complete_value: '' };
    }
    const play = user.chests[2];
    play.complete_value = Math.min(play.complete_value + 1, table('ChestTable').find((c) => c.ChestID === play.chest_id).OpenTime);
    return ok({ result: '1', accExp: String(user.exp), trophy: String(row.GetTrophy), winGold: String(win_gold), mvpGold: String(mvp_gold),
      boosterGold: String(booster_gold), chestReceive: String(chest_receive), chestGrade: String(chest_grade),
      entryFeeType: String(mode.EntryFeeType), entryFee: String(fee_bonus), level: String(user.level) });
  },
});

// ------------------------------------------------------------------ quests and achievements
// QuestTable's QuestType counts: 1 games, 2 wins, 3 heroes owned, 4 chests opened, 5 daily quests completed.
// Daily quests (Category 1) count from the day's start (ResetTimingTable's daily row, UTC); achievements
// (Category 2) count from the start, step by step.
function count(user, type, by) {
  reset_daily(user);
  user.counts = user.counts || {};
  user.counts[type] = (user.counts[type] || 0) + by;
  user.daily.counts[type] = (user.daily.counts[type] || 0) + by;
}

function reset_daily(user) {
  const start = table('ResetTimingTable').find((r) => r.ResetType === 1).StartTime;
  const now = new Date(Date.now() - (+start.slice(0, 2) * 3600 + +start.slice(2, 4) * 60 + +start.slice(4, 6)) * 1000);
  const day = now.toISOString().slice(0, 10);
  if (!user.daily || user.daily.day !== day) user.daily = { day, counts: {}, taken: [] };
}

function progress(user, quest, daily) {
  if (quest.QuestType === 3) return Object.keys(user.heroes).length;
  const counts = daily ? user.daily.counts : (user.counts || {});
  return counts[quest.QuestType] || 0;
}

function daily_quests(user) {
  reset_daily(user);
  return table('QuestTable').filter((q) => q.Active && q.Category === 1).map((q) => {
    const cnt = progress(user, q, true);
    return { id: String(q.QuestID), progressCnt: String(cnt), status: user.daily.taken.includes(q.QuestID) ? '2' : cnt >= q.QuestCount ? '1' : '0' };
  });
}

function achievements(user) {
  user.achieve = user.achieve || {};
  const ids = [...new Set(table('QuestTable').filter((q) => q.Active && q.Category === 2).map((q) => q.QuestID))];
  return ids.map((id) => {
    const state = user.achieve[id] || { step: 1, done: false };
    const row = table('QuestTable').find((q) => q.QuestID === id && q.QuestStep === state.step);
    const cnt = progress(user, row, false);
    return { id: String(id), step: String(state.step), progressCnt: String(cnt), status: state.done ? '2' : cnt >= row.QuestCount ? '1' : '0' };
  });
}

// a quest's reward: QuestRewardTable's one currency row (gold or jewels) to the user, and answered
function give_quest_reward(user, reward_id) {
  const r = table('QuestRewardTable').find((row) => row.QuestRewardID === reward_id);
  const got = give_item(user, { item_type: r.ItemType, item_id: r.ItemID, item_cnt: r.ItemCount });
  return { curMoneyType: got.item_type, curMoney: got.item_curCnt };
}

Object.assign(pages, {
  quest_daily(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    return ok(daily_quests(user));
  },
  quest_complete(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const quest = table('QuestTable').find((q) => q.QuestID === +req.id && q.Category === 1);
    const state = quest && daily_quests(user).find((q) => q.id === String(quest.QuestID));
    if (!state || state.status !== '1') return fail(ERR_STATE);
    user.daily.taken.push(quest.QuestID);
    count(user, 5, 1);
    return ok({ id: String(quest.QuestID), ...give_quest_reward(user, quest.QuestRewardID) });
  },
  achievement_list(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    return ok(achievements(user));
  },
  achievement_complete(req) {
    const user = users[req.gsn];
    if (!user) return fail(4);
    const state = achievements(user).find((a) => a.id === String(+req.id));
    if (!state || state.status !== '1') return fail(ERR_STATE);
    const row = table('QuestTable').find((q) => q.QuestID === +req.id && q.QuestStep === +state.step);
    const answer = give_quest_reward(user, row.QuestRewardID);
    const next = table('QuestTable').find((q) => q.QuestID === row.QuestID && q.QuestStep === row.QuestStep + 1);
    user.achieve[row.QuestID] = next ? { step: next.QuestStep, done: false } : { step: row.QuestStep, done: true };
    const after = achievements(user).find((a) => a.id === String(row.QuestID));
    return ok({ ...answer, status: after.status, curStep: after.step });
  },
});

const ERR_NICK_USED = 500;        // NetErrorCode: the nickname is in use
const ERR_NICK_RULE = 2;          // NetErrorCode's default message: the name breaks the server's rules
const ERR_COUPON_UNKNOWN = 501;
const ERR_COUPON_USED = 502;
const GOLD_DOUBLER_ID = 500001;
const ERR_STATE = 310;   // the item is not in a state to do that
const ERR_MONEY = 311;   // not enough gold or jewels

function ok(data) { return { result: 'success', data }; }
function fail(code) { return { result: 'fail', data: { code: String(code) } }; }

// ------------------------------------------------------------------ http
function config(base, port) {
  const values = JSON.parse(fs.readFileSync(CONFIG_FILE, 'utf8'));
  const tabledata = {};
  TABLE_NAMES.forEach((n) => { tabledata[n] = values.tabledata && values.tabledata[n] !== undefined ? values.tabledata[n] : 1; });
  return {
    api: base + '/api', host: '127.0.0.1', port: String(port),
    maintenance: JSON.stringify(values.maintenance), version: values.version,
    moregame_turn: String(values.moregame_turn), interad_turn: String(values.interad_turn), review_turn: String(values.review_turn),
    coupon: String(values.coupon), tabledata: JSON.stringify(tabledata),
  };
}

function send(res, status, body) {
  res.writeHead(status, { 'Content-Type': 'application/json; charset=utf-8' });
  res.end(typeof body === 'string' ? body : JSON.stringify(body));
}

const server = http.createServer((req, res) => {
  const url = new URL(req.url, 'http://127.0.0.1');
  const base = 'http://127.0.0.1:' + server.address().port;
  let m;
  if ((m = /^\/PocketHeroesArena\/(DEV|LIVE)\/mph_config\.json$/.exec(url.pathname))) return send(res, 200, config(base, server.address().port));
  if ((m = /^\/PocketHeroesArena\/(DEV|LIVE)\/JSON(\w+)\.json$/.exec(url.pathname))) {
    if (!TABLE_NAMES.includes(m[2])) return send(res, 404, { error: 'no table ' + m[2] });
    return send(res, 200, fs.readFileSync(path.join(TABLE_DIR, 'JSON' + m[2] + '.json'), 'utf8'));
  }
  if (url.pathname === '/api' && req.method === 'POST') {
    let body = '';
    req.on('data', (c) => { body += c; });
    req.on('end', () => {
      const fields = querystring.parse(body);
      const page = pages[fields.pg];
      let answer;
      try { answer = page ? page(fields) : fail(4); } catch (e) { console.error(e); answer = fail(5); }
      console.log('api', fields.pg, fields.gsn || '', answer.result);
      send(res, 200, answer);
    });
    return;
  }
  send(res, 404, { error: 'not found' });
});

// ------------------------------------------------------------------ realtime (socket.io)
const { Server } = require('socket.io');
const io = new Server(server);
const MATCH_GATHER_MS = 500;     // how long a match waits for more players once two are queued
const MATCH_TIMEOUT_MS = 5000;   // a player still alone then gets MATCH_TIMEOUT (and plays with bots)
const queues = {};               // channelno (the battle mode) -> [{ socket, gsn, char_id }]
const rooms = {};                // roomid -> { players: [gsn], joined: Set, started, beat }
let next_room = 1;

function room_user(entry) {
  const user = users[entry.gsn] || {};
  const hero = (user.heroes && user.heroes[entry.char_id]) || { health_lv: 1, primary_lv: 1, super_lv: 1 };
  return { gsn: entry.gsn, nickname: user.nick || entry.gsn, country: user.country || 'US', char_id: entry.char_id,
    health_lv: hero.health_lv, primary_lv: hero.primary_lv, super_lv: hero.super_lv };
}

function leave_queue(socket) {
  for (const channel of Object.keys(queues)) queues[channel] = queues[channel].filter((e) => e.socket !== socket);
}

// a player leaves its room: the others get USER_OUT (their bot master plays its character), and a new
// bot master, the next player, when it was the master
function leave_room(socket) {
  const id = socket.data.room, gsn = socket.data.gsn, room = rooms[id];
  if (!room) return;
  socket.leave(id);
  socket.data.room = null;
  const was_master = room.players[0] === gsn;
  room.players = room.players.filter((g) => g !== gsn);
  if (room.players.length === 0) { delete rooms[id]; return; }
  io.to(id).emit('HISYNC', { tag: 'USER_OUT', gsn, sender: gsn });
  if (was_master) io.to(id).emit('HISYNC', { tag: 'BOT_MATER', gsn: room.players[0], sender: gsn });
}

function try_match(channel) {
  const queue = queues[channel] || [];
  if (queue.length < 2) return;
  const mode = table('BattleModeTable').find((m) => m.ModeID === channel) || { EntryMemberCount: 2 };
  const players = queue.splice(0, mode.EntryMemberCount);
  const info = { roomid: 'room' + next_room++, map_idx: Math.floor(Math.random() * 3), userlist: players.map(room_user) };
  rooms[info.roomid] = { players: players.map((p) => p.gsn), joined: new Set(), started: false };
  for (const p of players) { clearTimeout(p.timer); p.socket.emit('MATCH_INFO', info); }
  console.log('match', channel, info.roomid, players.map((p) => p.gsn).join(','));
}

io.on('connection', (socket) => {
  socket.on('MATCH_REQUEST', (req) => {
    leave_queue(socket);
    const channel = Number(req.channelno);
    const entry = { socket, gsn: String(req.gsn), char_id: Number(req.char_selection) };
    (queues[channel] = queues[channel] || []).push(entry);
    entry.timer = setTimeout(() => {
      if (!(queues[channel] || []).includes(entry)) return;
      leave_queue(socket);
      socket.emit('MATCH_TIMEOUT', { gsn: entry.gsn });
    }, MATCH_TIMEOUT_MS);
    if (queues[channel].length === 2) setTimeout(() => try_match(channel), MATCH_GATHER_MS);
  });
  socket.on('MATCH_CANCEL', (req) => {
    leave_queue(socket);
    socket.emit('MATCH_CANCEL', req || {});
  });
  // the room game: JOIN_ROOM until all have joined, then START (the first gsn is the bot master);
  // HIPASS goes to the room's others, HISYNC to all of it, each with the sender's gsn
  socket.on('JOIN_ROOM', (req) => {
    const room = rooms[req.roomid];
    if (!room || !room.players.includes(String(req.gsn))) return;
    socket.data.gsn = String(req.gsn);
    socket.data.room = req.roomid;
    socket.join(req.roomid);
    socket.emit('JOIN_ROOM', { gsn: socket.data.gsn, roomid: req.roomid });
    room.joined.add(socket.data.gsn);
    if (!room.started && room.players.every((g) => room.joined.has(g))) {
      room.started = true;
      io.to(req.roomid).emit('START', { userlist: room.players });
    }
  });
  socket.on('LEAVE_ROOM', () => leave_room(socket));
  socket.on('HIPASS', (data) => { if (socket.data.room) socket.to(socket.data.room).emit('HIPASS', { ...data, sender: socket.data.gsn }); });
  socket.on('HISYNC', (data) => { if (socket.data.room) io.to(socket.data.room).emit('HISYNC', { ...data, sender: socket.data.gsn }); });
  socket.on('HEARTBEAT', () => { const room = rooms[socket.data.room]; if (room) room.beat = Date.now(); });
  socket.on('disconnect', () => { leave_queue(socket); leave_room(socket); });
});

server.listen(PORT, '127.0.0.1', () => console.log('stand-in server on http://127.0.0.1:' + server.address().port));
