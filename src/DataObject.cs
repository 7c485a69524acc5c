using UnityEngine;

#if UNITY_EDITOR
#endif

public abstract class DataObject
{
    public static int _idCount = 0;

    protected int _id;

    public abstract void LoadBasicData(object normalData);

    public abstract void AppendData(object normalData);

    public abstract void LoadModData ();

    public void LoadData(string jsonPath)
    {
        Object normalData = EWDataManager.Instance.LoadDataFromLocal(jsonPath);
        LoadBasicData(normalData);
        LoadModData();
    }
}
