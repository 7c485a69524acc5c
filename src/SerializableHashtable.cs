/*
 * Converts objects to and from trees of Hashtable and ArrayList by reflection over public instance
 * fields. Saving turns IConvertible values into text, other structs and classes into Hashtables
 * keyed by field name, and lists into ArrayLists. Loading creates the target type and converts
 * each stored value back by its field's type, leaving fields whose key is missing or null at their
 * defaults. A second LoadFromHashtable form follows a type table that names which source key fills
 * each field. Subclasses such as InteractiveElementData wrap these helpers for their own type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public abstract class SerializableHashtable
{
    protected SerializableHashtable() { }

    /// <summary>
    /// The result is null, a string, an ArrayList or a Hashtable. ToString here and
    /// Convert.ChangeType on load both use the current culture, so number text must be read under
    /// the culture it was written in.
    /// </summary>
    private static object SerializeValue(object obj)
    {
        if (obj == null)
        {
            return null;
        }

        Type objType = obj.GetType();

        // Structs such as Color and Vector3 are saved field by field. Other value types save as
        // their ToString text, for example 5 becomes "5" and an enum becomes its member name.
        if (objType.IsPrimitive || objType.IsValueType || objType.IsEnum || objType.Equals(typeof(string)))
        {
            if (!(obj is IConvertible))
            {
                return EncodeHashtable(obj, obj.GetType());
            }

            return obj.ToString();
        }

        // Arrays and lists become an ArrayList of serialized elements. Other reference types become
        // a nested Hashtable.
        if (obj is IList)
        {
            // Elements recurse through SerializeValue, so a list of a class becomes a list of
            // Hashtables.
            ArrayList arrayList = new ArrayList();
            IList objArray = obj as IList;

            foreach (var objValue in objArray)
            {
                arrayList.Add(SerializeValue(objValue));
            }

            return arrayList;
        }

        return EncodeHashtable(obj, obj.GetType());
    }

    /// <summary>
    /// Inherited public fields are included; properties and private fields are not saved.
    /// </summary>
    private static Hashtable EncodeHashtable(object obj, Type type)
    {
        Hashtable table = new Hashtable();
        FieldInfo[] fieldInfoList = type.GetFields(BindingFlags.Public | BindingFlags.Instance);

        foreach (FieldInfo fieldInfo in fieldInfoList)
        {
            table[fieldInfo.Name] = SerializeValue(fieldInfo.GetValue(obj));
        }

        return table;
    }

    public static Hashtable SaveToHashtable(System.Object obj, System.Type type)
    {
        return EncodeHashtable(obj, type);
    }

    private static object DeserializeValue(System.Type type, System.Object valueObj, Hashtable table = null)
    {
        // Check order matters. Enums and structs such as Color are value types and would otherwise
        // reach Convert.ChangeType.
        if (type.Equals(typeof(string)))
        {
            // System.String;
            return valueObj.ToString();
        }

        // Accepts the member name that saving writes, and also numeric text such as "2"; it is
        // case-sensitive and throws on an unknown name.
        if (type.IsEnum)
        {
            // System.Enum;
            return Enum.Parse(type, valueObj.ToString());
        }
        
        if (type.IsValueType && !typeof(IConvertible).IsAssignableFrom(type))
        {
            return DecodeHashtable(valueObj as Hashtable, type);
        }
        
        // For example, the text "1.5" becomes 1.5f for a float field.
        if (type.IsPrimitive || type.IsValueType)
        {
            // System.Value;

            // this is a virtual convert function for boolean value
            // unity not support System.Single convert to System.Boolean function
            if (type == typeof(bool) && !(valueObj is string))
            {
                bool retValue = false;
                // A non-string value is true only when its text parses as an integer above zero: 1
                // gives true, 0 or -1 give false, and 0.5 throws. Saved bools are "True" or
                // "False" strings and take the ChangeType path.
                if (valueObj != null && int.Parse(valueObj.ToString()) > 0)
                {
                    retValue = true;
                }

                return Convert.ChangeType(retValue, type);
            }
            return Convert.ChangeType(valueObj, type);
        }

        // The stored value must be an ArrayList; each element is converted to the array's element
        // type.
        if (type.IsArray)
        {
            // System.Array;

            ArrayList arrayList = valueObj as ArrayList;
            int count = arrayList.Count;
            System.Type subType = type.GetElementType();
            Array objArray = Array.CreateInstance(subType, count);

            for (int i = 0; i < count; ++i)
            {
                objArray.SetValue(DeserializeValue(subType, arrayList[i]), i);
            }

            return objArray;
        }

        // Here table maps each element field to a key in the source element. "this" means the
        // whole element. With {_id:"this"}, ["a","b"] gives two items with _id "a" and "b". With
        // {_id:"Name"}, [{Name:"a"}] gives _id "a". Without a table each element is decoded as
        // the list's element type, as for arrays. A value that is not an array returns an empty
        // list.
        if (type.IsGenericType && type.ToString().Contains("List"))
        {
            // Any generic type whose name contains List is treated as a list, so it needs a
            // parameterless constructor and must implement IList.
            object objList = System.Activator.CreateInstance(type);
            IList theList = objList as IList;
            Type[] typeList = type.GetGenericArguments();

            if (valueObj.GetType().IsArray || valueObj is ArrayList)
            {
                Array theArray = null;
                if (valueObj is ArrayList)
                {
                    theArray = (valueObj as ArrayList).ToArray();
                }
                else
                {
                    theArray = valueObj as Array;
                }

                // single key element list
                int count = theArray.Length;
                for (int i = 0; i < count; ++i)
                {
                    if (table == null)
                    {
                        theList.Add(DeserializeValue(typeList[0], theArray.GetValue(i)));
                        continue;
                    }
                    // Each element is a new instance, and its fields not named in table keep their
                    // defaults.
                    object objFirst = System.Activator.CreateInstance(typeList[0]);

                    FieldInfo[] firstFieldInfoList = typeList[0].GetFields(BindingFlags.Public | BindingFlags.Instance);
                    foreach (FieldInfo fieldInfo in firstFieldInfoList)
                    {
                        if (table.ContainsKey(fieldInfo.Name))
                        {
                            if (table[fieldInfo.Name].ToString() == "this")
                            {
                                fieldInfo.SetValue(objFirst, DeserializeValue(fieldInfo.FieldType, theArray.GetValue(i)));
                            }
                            else
                            {
                                Hashtable el = theArray.GetValue(i) as Hashtable;
                                fieldInfo.SetValue(objFirst, DeserializeValue(fieldInfo.FieldType, el[table[fieldInfo.Name]]));
                            }
                        }
                    }

                    theList.Add(objFirst);
                }

            }

            return objList;
        }
        // Anything else, such as a class, is rebuilt from a nested Hashtable.
        return DecodeHashtable(valueObj as Hashtable, type);
    }

    /// <summary>
    /// Activator needs a parameterless constructor, and field initializers run before filling.
    /// Table keys that match no field are ignored.
    /// </summary>
    private static object DecodeHashtable(Hashtable table, Type type)
    {
        object obj = System.Activator.CreateInstance(type);
        FieldInfo[] fieldInfoList = type.GetFields(BindingFlags.Public | BindingFlags.Instance);

        foreach (FieldInfo fieldInfo in fieldInfoList)
        {
            if (table.Contains(fieldInfo.Name) && table[fieldInfo.Name] != null)
            {
                fieldInfo.SetValue(obj, DeserializeValue(fieldInfo.FieldType, table[fieldInfo.Name]));
            }
            else
            {
                // The field keeps its initial value; for example, a table without _acitveCount
                // loads that field as 1.
                Debug.Log("Find new key : " + fieldInfo.Name);
            }
        }

        return obj;
    }

    public static object LoadFromHashtable(Hashtable table, System.Type type)
    {
        return DecodeHashtable(table, type);
    }
    
    private static System.Object MakeList(Type t, params System.Object[] items)
    {
        Type genericListType = typeof(System.Collections.Generic.List<>).MakeGenericType(new Type[] { t });
        object listObj = System.Activator.CreateInstance(genericListType);
        var list = listObj as IList;
        foreach (var item in items)
            list.Add(item);
        return listObj;
    }
    
    public static object LoadFromHashtable(Hashtable table, Hashtable typeTable, System.Type type)
    {
        object obj = System.Activator.CreateInstance(type);
        return LoadFromHashtable(obj, table, typeTable, type);
    }

    /// <summary>
    /// Only fields named in typeTable are filled. A plain field's entry names the source key, so
    /// {_id:"Id"} copies table["Id"] into _id. A list field's entry is a Hashtable whose "class"
    /// string picks source keys by substring.
    /// </summary>
    public static object LoadFromHashtable(object obj, Hashtable table, Hashtable typeTable, System.Type type)
    {
        FieldInfo[] fieldInfoList = type.GetFields(BindingFlags.Public | BindingFlags.Instance);

        foreach (FieldInfo fieldInfo in fieldInfoList)
        {
            if (fieldInfo.FieldType.IsGenericType && fieldInfo.FieldType.ToString().Contains("List") && typeTable.ContainsKey(fieldInfo.Name))
            {
                List<object> entityList = new List<object>();
                Hashtable entityTable = typeTable[fieldInfo.Name] as Hashtable;

                // With Combine, the values of all matching keys form one array and each becomes
                // one element, so class "Item" with keys Item1 and Item2 gives two elements. With
                // no match the field is left alone.
                if (entityTable.ContainsKey("Combine"))
                {
                    foreach (DictionaryEntry de in table)
                    {
                        if (de.Key.ToString().Contains(entityTable["class"] as string))
                        {
                            entityList.Add(de.Value);
                        }
                    }
                    if (entityList.Count > 0)
                    {
                        fieldInfo.SetValue(obj, DeserializeValue(fieldInfo.FieldType, entityList.ToArray(), entityTable));
                    }
                }
                else
                {
                    // Without Combine, each matching value is decoded as a whole list and assigned
                    // in turn, so the last match in Hashtable order wins.
                    foreach (DictionaryEntry de in table)
                    {
                        if (de.Key.ToString().Contains(entityTable["class"] as string))
                        {
                            fieldInfo.SetValue(obj, DeserializeValue(fieldInfo.FieldType, de.Value, entityTable));
                        }
                    }
                }
            }
            else if (typeTable.ContainsKey(fieldInfo.Name) && table.ContainsKey(typeTable[fieldInfo.Name]))
            {
                // The field is left unchanged when the named source key is absent.
                fieldInfo.SetValue(obj, DeserializeValue(fieldInfo.FieldType, table[typeTable[fieldInfo.Name]]));
            }
        }
        return obj;
    }
}
