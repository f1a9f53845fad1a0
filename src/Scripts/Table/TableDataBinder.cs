using System;
using System.Runtime.Serialization;

public sealed class TableDataBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        throw new SerializationException("Unexpected type in table data: " + typeName);
    }
}
