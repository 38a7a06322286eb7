namespace MileLin.VelsaNo.ViewerForms
{
    /// <summary>
    /// Kind of value a BOM column shows.
    /// </summary>
    public enum FieldType { TEXT }
}
