// Stand-in for the COM runtime's Marshal.ReleaseComObject. The Office stand-in's objects are plain
// .NET objects with no COM reference to release; under Mono the real one throws for them. C# finds
// this global class before a `using System.Runtime.InteropServices` import.
public static class Marshal
{
    public static int ReleaseComObject(object o)
    {
        return 0;
    }
}
