/*
 * Makes every binding request fail by throwing instead of returning a Type, so no type can be
 * restored.
 */
using System;
using System.Runtime.Serialization;

/// <summary>
/// 文字列以外の型の復元を拒否するバインダ
/// </summary>
public sealed class StringOnlyBinder : SerializationBinder
{
    public override Type BindToType( string assemblyName, string typeName )
    {
        // The message carries the requested type name.
        throw new SerializationException( "Unexpected type in binary data: " + typeName );
    }
}
