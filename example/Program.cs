using System;
using calvadorGame;
using ChatBase;
using EmojiChat;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part: opens the chat panel, does for it what the rest of the game does, runs frames,
/// sends each line of standard input, then prints what the panel shows.
/// </summary>
public static class Program
{
    public static void Main()
    {
        ChattingLogic chat = ChatPanel.Create();
        WordFilter.SetKeyWords(new[] { "idiot", "cheat" });
        chat.setSex(Enum_ChatSex.Woman, true);
        // Stands in for the game server: the player's text comes back as the player's own message.
        chat.call_MyMSG = text => chat.AnalySysMsg(Enum_ChatType.Mine, "Me", 1, text);
        Facade.instance.AddEvent(Enum_ChatChannelItem_Event.EnterChannelList.ToString(), args =>
        {
            chat.showChannelList();
            return true;
        });
        Engine.Frame(0.1f);

        chat.AnalySysMsg(Enum_ChatType.Theirs, "Ann", 2, "Hello, anyone for the dungeon?");
        chat.AnalySysMsg(Enum_ChatType.System, "System", 0, "The server restarts at midnight.");
        Engine.Frame(0.1f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            chat.inputText.text = line;
            foreach (IPointerClickHandler handler in chat.sendBtn.gameObject.GetComponents<IPointerClickHandler>())
            {
                handler.OnPointerClick(new PointerEventData());
            }
            Engine.Frame(0.1f);
        }
        Engine.Frame(0.5f);

        Console.WriteLine("== chat panel ==");
        for (int i = 0; i < chat.goContent.transform.childCount; i++)
        {
            Transform bubble = chat.goContent.transform.GetChild(i);
            Text content = bubble.Find("pop_img/chatContent").GetComponent<Text>();
            Console.WriteLine("{0}: {1} | colour {2} | at {3} | size {4}",
                bubble.Find("name_txt").GetComponent<Text>().text, content.text, content.color,
                ((RectTransform)bubble).anchoredPosition, bubble.Find("pop_img").GetComponent<RectTransform>().sizeDelta);
        }
        Transform notice = chat.transform.Find("SystemNotice");
        if (notice.gameObject.activeSelf)
        {
            Console.WriteLine("system notice: " + notice.Find("pop_img/chatContent").GetComponent<Text>().text);
        }
    }
}
