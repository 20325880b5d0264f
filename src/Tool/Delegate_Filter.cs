namespace Tool
{
    /// <summary>
    /// A text filter: takes the content and returns it masked.
    /// </summary>
    public delegate string Delegate_Filter(string content);
}
