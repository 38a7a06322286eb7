namespace ARGuideline
{
    /// <summary>The caller's callback that ARGuidelineC keeps in BackFunc.</summary>
    public delegate void MyDel();
}
