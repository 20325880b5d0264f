/*
 * Chat enumerations: message kinds numbered by order (Mine 0 to System2 3), speaker sex, chat
 * events, and channel-list events whose ToString names key Facade handlers.
 */
namespace EmojiChat
{
    /// <summary>
    /// Mine must stay 0: UI_Chat_Head right-aligns type 0.
    /// </summary>
    public enum Enum_ChatType
    {
        Mine,
        Theirs,
        System,
        System2
    }

    public enum Enum_ChatSex
    {
        Man,
        Woman
    }

    public enum Enum_ChatEvent
    {
        ClickHead,
        TextLink_Click
    }

    public enum Enum_ChatChannelItem_Event
    {
        EnterChannelList,
        EnterChannelItem,
        HiddenSystemNotice
    }
}
