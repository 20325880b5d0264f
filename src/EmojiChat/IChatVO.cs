namespace EmojiChat
{
    /// <summary>
    /// Extra data that a chat message may carry.
    /// </summary>
    public interface IChatVO
    {
    }
}
