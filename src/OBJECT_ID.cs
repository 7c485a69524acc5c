/// <summary>
/// The system ID of an EWObject: a number unique for the run, taken when the ID is made, and the
/// object's kind. Cast to int it gives the number.
/// </summary>
public class OBJECT_ID
{
    private static int _nextID = 0;

    private readonly int _id;
    private readonly EW_OBJECT_TYPE _type;
    private readonly EWObject _owner;

    public OBJECT_ID(EWObject owner, EW_OBJECT_TYPE type)
    {
        _id = ++_nextID;
        _type = type;
        _owner = owner;
    }

    public int ID { get { return _id; } }

    public EW_OBJECT_TYPE getOnlyObjectType { get { return _type; } }

    /// <summary>
    /// The object this ID was made for.
    /// </summary>
    public EWObject Owner { get { return _owner; } }

    public static explicit operator int(OBJECT_ID objectID)
    {
        return objectID._id;
    }
}
