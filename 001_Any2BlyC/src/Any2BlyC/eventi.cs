namespace Any2BlyC
{
    /// <summary>
    /// Parameterless callback raised after settings are applied.
    /// </summary>
    public delegate void PostSetting();
}
