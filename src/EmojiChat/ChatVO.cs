/*
 * Plain data object implementing IChatVO, with a uint teamID and a string mapID.
 */
namespace EmojiChat
{
    public class ChatVO : IChatVO
    {
        public uint teamID;
        public string mapID;
    }
}
