namespace AssemblyUtils
{
    // The mod's shared utilities, named by BossStage_Controller_HS.cs and SE_ThrowUp_HS.cs; nothing in them is called yet.
    public static class GeneralUtils_Perms_HS
    {
    }
}
