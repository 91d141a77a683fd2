namespace AssemblyUtils
{
    // The mod's shared utilities, named by CynerelMods.cs and HM_SE_ThrowUp_HS.cs; nothing in them is called yet.
    public static class GeneralUtils_Perms_HS
    {
    }
}
