using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

// Level files hold only the level data, so only its types are read from them.
public class LevelFileBinder : SerializationBinder
{
    private static readonly Type[] levelTypes =
    {
        typeof(Dictionary<CellPoint, ObjectData>), typeof(KeyValuePair<CellPoint, ObjectData>), EqualityComparer<CellPoint>.Default.GetType(),
        typeof(CellPoint), typeof(ObjectData), typeof(List<ObjectIDs>), typeof(ObjectIDs)
    };

    public override Type BindToType(string assemblyName, string typeName)
    {
        foreach (Type type in levelTypes)
        {
            if (type.FullName == typeName)
                return type;
        }
        throw new SerializationException("Not a level type: " + typeName);
    }
}
