using System.Linq;
using calvadorGame;
using EmojiChat;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ChatPanelTests
{
    /// <summary>
    /// Advances one 0.1 s frame before returning, so time-based tests start 0.1 s after creation.
    /// </summary>
    internal static ChattingLogic Open()
    {
        ChattingLogic chat = ChatPanel.Create();
        Engine.Frame(0.1f);
        return chat;
    }

    /// <summary>
    /// Calls OnPointerClick on every click handler of the object, with the pointer at 'at', which
    /// defaults to the zero vector.
    /// </summary>
    internal static void Click(GameObject go, Vector2 at = default(Vector2))
    {
        foreach (IPointerClickHandler handler in go.GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(new PointerEventData { position = at });
    }

    internal static Transform Bubble(ChattingLogic chat, int index)
    {
        return chat.goContent.transform.GetChild(index);
    }

    internal static EmojiChatText Content(Transform bubble)
    {
        return bubble.Find("pop_img/chatContent").GetComponent<EmojiChatText>();
    }

    /// <summary>
    /// Registers the handler only while body runs and returns the arguments of the last dispatch,
    /// or null if there was none.
    /// </summary>
    internal static object[] Listen(Enum_ChatEvent e, System.Action body)
    {
        object[] got = null;
        System.Func<object[], bool> handler = args => { got = args; return true; };
        Facade.instance.AddEvent(e.ToString(), handler);
        body();
        Facade.instance.RemoveEvent(e.ToString(), handler);
        return got;
    }

    [Fact]
    public void MessagesOfEachTypeAddStackedBubbles()
    {
        ChattingLogic chat = Open();
        chat.setSex(Enum_ChatSex.Woman, true);
        chat.inputText.text = "draft";

        chat.AnalySysMsg(Enum_ChatType.Mine, "Me", 1, " hello ");
        chat.AnalySysMsg(Enum_ChatType.Theirs, "Bob", 2, "hi there");
        chat.setSex(Enum_ChatSex.Man, true);
        chat.AnalySysMsg(Enum_ChatType.Theirs, "Bob", 2, "again");
        chat.AnalySysMsg(Enum_ChatType.System, "System", 0, "server restarts soon");
        chat.AnalySysMsg(Enum_ChatType.System2, "System", 0, "quiet notice");
        // This message is whitespace only and is expected to add no bubble, which is why six calls
        // leave five children.
        chat.AnalySysMsg(Enum_ChatType.Theirs, "Bob", 2, "   ");

        Assert.Equal(5, chat.goContent.transform.childCount);
        // Adding a message is expected to clear the draft left in the input field.
        Assert.Equal("", chat.inputText.text);
        Assert.Equal(new[] { "Me", "Bob", "Bob", "System", "System" },
            Enumerable.Range(0, 5).Select(i => Bubble(chat, i).Find("name_txt").GetComponent<Text>().text));
        Assert.Equal(new[] { "hello", "hi there", "again", "server restarts soon", "quiet notice" },
            Enumerable.Range(0, 5).Select(i => Content(Bubble(chat, i)).text));
        Assert.Equal(TextAnchor.UpperRight, Bubble(chat, 0).Find("name_txt").GetComponent<Text>().alignment);
        // With Woman selected, both the own text and the other side's text are red; after
        // switching to Man, the next message is blue.
        Assert.Equal(ChattingLogic.RedColor, Content(Bubble(chat, 0)).color);
        Assert.Equal(ChattingLogic.RedColor, Content(Bubble(chat, 1)).color);
        Assert.Equal(ChattingLogic.BlueColor, Content(Bubble(chat, 2)).color);
        Sprite[] sprites = Enumerable.Range(0, 3).Select(i => Bubble(chat, i).Find("pop_img").GetComponent<Image>().overrideSprite).ToArray();
        // The three bubbles (own, Woman's, Man's) each get a different non-null sprite.
        Assert.Equal(3, sprites.Distinct().Count(s => s != null));
        // Each bubble sits lower than the one before it, so anchoredPosition.y decreases down the
        // list.
        for (int i = 1; i < 5; i++)
            Assert.True(((RectTransform)Bubble(chat, i)).anchoredPosition.y < ((RectTransform)Bubble(chat, i - 1)).anchoredPosition.y);

        Transform notice = chat.transform.Find("SystemNotice");
        Assert.True(notice.gameObject.activeSelf);
        // The notice keeps the System message's text; the later System2 message does not replace
        // it.
        Assert.Equal("server restarts soon", Content(notice).text);
    }

    [Fact]
    public void SendButtonHandsTypedTextToCallMyMsg()
    {
        ChattingLogic chat = Open();
        string sent = null;
        chat.call_MyMSG = text => sent = text;

        chat.inputText.text = "typed line";
        Click(chat.sendBtn.gameObject);

        Assert.Equal("typed line", sent);
    }

    [Fact]
    public void SwitchingToTheOtherTabClearsTheChat()
    {
        ChattingLogic chat = Open();
        chat.AnalySysMsg(Enum_ChatType.Theirs, "Bob", 2, "hi");

        // Clearing is checked only after a frame has run following the tab click.
        Click(chat.tabs[1].gameObject);
        Engine.Frame(0.1f);

        Assert.Equal(0, chat.goContent.transform.childCount);
        // Once the chat is empty, the content area is expected back at 640 by 461.
        Assert.Equal(new Vector2(640, 461), chat.goContent.GetComponent<RectTransform>().sizeDelta);
    }

    [Fact]
    public void ChannelListEventsShowTheListClearTheChatAndHideTheNotice()
    {
        ChattingLogic chat = Open();
        Transform channelList = chat.transform.Find("UI_Chat_ChannelList");
        string entered = Enum_ChatChannelItem_Event.EnterChannelList.ToString();
        bool dispatched = false;
        System.Func<object[], bool> handler = args => dispatched = true;
        Facade.instance.AddEvent(entered, handler);
        // The channel-list button is expected to dispatch EnterChannelList through the Facade.
        Click(chat.transform.Find("Btn_ChannelList").gameObject);
        Facade.instance.RemoveEvent(entered, handler);
        Assert.True(dispatched);

        chat.AnalySysMsg(Enum_ChatType.System, "System", 0, "notice");
        // EnterChannelItem is expected to show the channel list and empty the chat;
        // HiddenSystemNotice is expected to hide the notice raised by the System message above.
        Facade.instance.DispatchEvent(new CEvent(Enum_ChatChannelItem_Event.EnterChannelItem.ToString()));
        Facade.instance.DispatchEvent(new CEvent(Enum_ChatChannelItem_Event.HiddenSystemNotice.ToString()));
        Engine.Frame(0.1f);

        Assert.True(channelList.gameObject.activeSelf);
        Assert.Equal(0, chat.goContent.transform.childCount);
        Assert.False(chat.transform.Find("SystemNotice").gameObject.activeSelf);
    }

    [Fact]
    public void EmojiPanelPutsAnEmojiInAnEmptyInputAndLocksIt()
    {
        ChattingLogic chat = Open();
        Click(chat.emojiButton.gameObject);
        Assert.True(chat.emojiPanel.activeSelf);

        GameObject emoji = chat.emojiPanel.transform.GetChild(0).gameObject;
        Click(emoji);
        // The second click must not append: after the first emoji the input is locked, so it holds
        // exactly one face.
        Click(emoji);
        string face = emoji.GetComponentInChildren<EmojiChatText>().text;
        Assert.Equal(face, chat.inputText.text);
        Assert.False(chat.inputText.interactable);
        Click(chat.emojiButton.gameObject);
        Assert.False(chat.emojiPanel.activeSelf);

        // Sending the lone emoji gives an emoji bubble with font size 100 and its background image
        // disabled.
        chat.AnalySysMsg(Enum_ChatType.Mine, "Me", 1, chat.inputText.text);
        Assert.Equal(100, Content(Bubble(chat, 0)).fontSize);
        Assert.True(Content(Bubble(chat, 0)).isEmoji);
        Assert.False(Bubble(chat, 0).Find("pop_img").GetComponent<Image>().enabled);
    }

    [Fact]
    public void TappingANicknameDispatchesClickHeadAfterATenthOfASecond()
    {
        ChattingLogic chat = Open();
        chat.AnalySysMsg(Enum_ChatType.Theirs, "Bob", 7, "hi");
        Engine.Frame(0.1f);
        GameObject name = Bubble(chat, 0).Find("name_txt").gameObject;

        // After the click and 0.05 s there is no ClickHead yet; 0.05 s more reaches 0.1 s, and the
        // event then carries the uid as a uint and the chat type as an int.
        object[] early = Listen(Enum_ChatEvent.ClickHead, () => { Click(name); Engine.Frame(0.05f); });
        object[] got = Listen(Enum_ChatEvent.ClickHead, () => Engine.Frame(0.05f));

        Assert.Null(early);
        Assert.Equal(new object[] { 7u, (int)Enum_ChatType.Theirs }, got);
    }

    [Fact]
    public void LongChatDropsTheOldestBubbleAndMovesTheRestUp()
    {
        ChattingLogic chat = Open();
        chat.AnalySysMsg(Enum_ChatType.Theirs, "Bob", 2, "first");
        Transform first = Bubble(chat, 0);
        Vector2 firstAt = ((RectTransform)first).anchoredPosition;
        Transform second = null;
        // Adds messages, one frame each, until the first bubble is detached, with 100 as a guard;
        // second is captured as soon as a second bubble exists.
        for (int i = 0; i < 100 && first.parent != null; i++)
        {
            chat.AnalySysMsg(Enum_ChatType.Theirs, "Bob", 2, "message " + i);
            second = second ?? Bubble(chat, 1);
            Engine.Frame(0.1f);
        }

        Assert.Null(first.parent);
        // The former second bubble takes the first's place and position, and the content is not
        // shifted sideways.
        Assert.Equal(firstAt, ((RectTransform)second).anchoredPosition);
        Assert.Equal(second, Bubble(chat, 0));
        Assert.Equal(0f, chat.goContent.GetComponent<RectTransform>().anchoredPosition.x);
    }

    [Fact]
    public void ScrollbarSnapsToZeroOnceAfterANewMessage()
    {
        ChattingLogic chat = Open();
        chat.AnalySysMsg(Enum_ChatType.Theirs, "Bob", 2, "hi");

        // The first set after a new message is forced back to 0; a later set is kept.
        chat.scrollbarVertical.value = 0.7f;
        Assert.Equal(0f, chat.scrollbarVertical.value);
        chat.scrollbarVertical.value = 0.5f;
        Assert.Equal(0.5f, chat.scrollbarVertical.value);
    }

    [Fact]
    public void TypingBubbleMadeAtStartIsGoneAfterThreeTenths()
    {
        ChattingLogic chat = Open();
        // The typing bubble (text ●●●) is a direct child of the panel from creation.
        Transform typing = Enumerable.Range(0, chat.transform.childCount).Select(i => chat.transform.GetChild(i))
            .Single(t => t.Find("pop_img/chatContent") != null && Content(t).text == "●●●");

        Engine.Frame(0.1f);
        Assert.Equal(chat.transform, typing.parent);
        // Still present 0.2 s after creation, and gone after 0.3 s more.
        Engine.Frame(0.3f);
        Assert.Null(typing.parent);
    }
}
