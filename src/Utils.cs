// Small global helpers: engine-aware null checks, class names, the infraction flag.
public static class ObjectUtil
{
    /// <summary>
    /// Provides null checks that also count a destroyed engine object as null, through
    /// UnityEngine.Object's overloaded ==, along with a namespace stripper and a settable
    /// infraction flag.
    /// </summary>
    public static bool IsNull(this object o)
    {
        return o == null || (o is UnityEngine.Object u && u == null);
    }

    public static bool IsNotNull(this object o)
    {
        return !o.IsNull();
    }
}

public static class StringUtils
{
    public static string RemoveNamespaceFromClassName(string fullName)
    {
        // When there is no dot, LastIndexOf gives -1 and the whole name is returned; "A.B.C" gives
        // "C".
        return fullName.Substring(fullName.LastIndexOf('.') + 1);
    }
}

public class InfractionFSM : UnityEngine.MonoBehaviour
{
    public bool IsInfraction { get; private set; }

    public void SetInfraction(bool value)
    {
        IsInfraction = value;
    }
}
