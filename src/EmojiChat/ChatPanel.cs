/*
 * Builds the chat panel's object tree by hand and hands back its ChattingLogic, which is attached
 * first to a root that stays inactive throughout the build. Public fields of ChattingLogic are
 * filled as their objects are made, and its private fields are written by reflection at the end.
 * Child, Label, Bubble and PopImg are small builders that Create composes; Bubble makes the three
 * message prefabs under a holder that is never activated. The emoji text is read from
 * EmojiChat/emoji.txt under the program's base directory.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace EmojiChat
{
    /// <summary>
    /// The chat panel's layout, as its prefab holds it: exactly the objects that ChattingLogic looks up
    /// or is handed. The root is activated last, so that Awake finds everything.
    /// </summary>
    public static class ChatPanel
    {
        public static ChattingLogic Create()
        {
            Font font = new Font();
            GameObject root = new GameObject("UI_Chat");
            // Inactive before any component is added, so AddComponent wakes nothing yet;
            // ChattingLogic and the others first run Awake when the root is turned on at the end.
            root.SetActive(false);
            ChattingLogic chat = root.AddComponent<ChattingLogic>();

            GameObject tabs = Child(root, "tabs");
            // Only the world tab starts selected.
            Child(tabs, "tab_world").AddComponent<Toggle>().isOn = true;
            Child(tabs, "tab_team").AddComponent<Toggle>();
            Child(root, "Btn_ChannelList").AddComponent<Button>();
            GameObject channelList = Child(root, "UI_Chat_ChannelList");
            channelList.AddComponent<UI_Chat_ChannelList>();
            // Hidden at start; UI_Chat_ChannelList.toEnterChannelList turns it on again.
            channelList.SetActive(false);

            chat.inputText = Child(root, "InputField").AddComponent<InputField>();
            chat.sendBtn = Child(root, "Btn_Send").AddComponent<Button>();
            chat.scrollbarVertical = Child(root, "Scrollbar").AddComponent<Scrollbar>();
            chat.emojiButton = Child(root, "Btn_Emoji").AddComponent<Button>();
            chat.emojiPanel = Child(root, "EmojiPanel");
            // Three emoji buttons, emoji_1 to emoji_3, whose text is a quad tag carrying the
            // index, so i = 2 gives "<quad width=100 height=100 emojiname=2>".
            for (int i = 1; i <= 3; i++)
            {
                GameObject emoji = Child(chat.emojiPanel, "emoji_" + i);
                emoji.AddComponent<Button>();
                Label<EmojiChatText>(emoji, "text", font).text = "<quad width=100 height=100 emojiname=" + i + ">";
            }
            chat.emojiPanel.SetActive(false);
            chat.goContent = Child(root, "Content");
            chat.goContent.GetComponent<RectTransform>().sizeDelta = new Vector2(640, 461);
            GameObject notice = Child(root, "SystemNotice");
            PopImg(notice, font);
            notice.SetActive(false);

            // Prefabs are assets, not live objects: their holder stays inactive.
            GameObject prefabs = Child(root, "prefabs");
            prefabs.SetActive(false);
            // The own-message prefab puts its nickname at x 600 in its 600-wide bubble; the other
            // two prefabs keep it at x 0.
            chat.goprefab = Bubble(prefabs, "goprefab", font, 600);
            chat.goprefab_left = Bubble(prefabs, "goprefab_left", font, 0);
            chat.goprefab_system = Bubble(prefabs, "goprefab_system", font, 0);

            // Serialized fields, set as Unity's loader sets them before Awake.
            Sprite[] chatItemBg = new Sprite[6];
            // Six sprites, named chatItemBg_0 to chatItemBg_5.
            for (int i = 0; i < chatItemBg.Length; i++)
            {
                chatItemBg[i] = new Sprite { name = "chatItemBg_" + i };
            }
            Serialize(chat, "chatItemBg", chatItemBg);
            Serialize(chat, "systemNotice", notice);
            // ReadAllText throws if the emoji file is missing, and Create then stops with the root
            // still inactive.
            Serialize(chat, "emojitxt", new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "EmojiChat", "emoji.txt"))));

            // Only the active subtree is woken here: the channel list, emoji panel, notice and
            // prefab holder were left inactive above and are skipped.
            root.SetActive(true);
            return chat;
        }

        /// <summary>
        /// The child stays active in itself, so whether it counts as active follows its parent.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        /// <summary>
        /// Adds a T on a new child and gives it the shared font; T lets callers choose
        /// EmojiChatText or plain Text.
        /// </summary>
        static T Label<T>(GameObject parent, string name, Font font) where T : Text
        {
            T text = Child(parent, name).AddComponent<T>();
            text.font = font;
            return text;
        }

        /// <summary>
        /// A bubble: the nickname, and the background with the message text.
        /// </summary>
        static GameObject Bubble(GameObject parent, string name, Font font, float nameX)
        {
            GameObject bubble = Child(parent, name);
            bubble.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 80);
            Label<Text>(bubble, "name_txt", font).rectTransform.anchoredPosition = new Vector2(nameX, 0);
            PopImg(bubble, font);
            return bubble;
        }

        /// <summary>
        /// Both the bubbles and SystemNotice are built by this method, which is why both are read
        /// through the path pop_img/chatContent.
        /// </summary>
        static void PopImg(GameObject parent, Font font)
        {
            GameObject popImg = Child(parent, "pop_img");
            popImg.AddComponent<Image>();
            Label<EmojiChatText>(popImg, "chatContent", font).rectTransform.sizeDelta = new Vector2(500, 30);
        }

        /// <summary>
        /// GetField gives null for a misspelt or absent private field, and SetValue then throws a
        /// NullReferenceException; a value of the wrong type makes SetValue throw an
        /// ArgumentException.
        /// </summary>
        static void Serialize(ChattingLogic chat, string field, object value)
        {
            typeof(ChattingLogic).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(chat, value);
        }
    }
}
