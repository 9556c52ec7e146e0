namespace LordaTra
{
    // Where the settings on the screen came from
    public enum OperatingMode
    {
        AMPmode,                // Settings entered in this program
        WriteConfigToDevice     // OneVue mode: settings that came from OneVue
    }
}
