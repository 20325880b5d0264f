/*
 * Checks EmojiChatText meshes through lastMesh. With the stub's fixed-advance layout, each
 * character is one four-vertex quad, so a character's vertices start at its index times four. One
 * test clicks a link and expects onHrefClick plus a TextLink_Click event carrying the message's
 * ChatVO; the other checks an emoji quad's shape, uv and place.
 */
using EmojiChat;
using UnityEngine;
using Xunit;

public class EmojiChatTextTests
{
    static UIVertex Vertex(EmojiChatText text, int index)
    {
        UIVertex v = new UIVertex();
        text.lastMesh.PopulateUIVertex(ref v, index);
        return v;
    }

    [Fact]
    public void LinkIsBlueAndAClickOnItDispatchesTextLinkClick()
    {
        ChattingLogic chat = ChatPanelTests.Open();
        ChatVO vo = new ChatVO { teamID = 3 };
        chat.AnalySysMsg(Enum_ChatType.Theirs, "Bob", 2, "join " + chat.CreateLink("team"), vo);
        Engine.Frame(0.1f);
        EmojiChatText text = ChatPanelTests.Content(ChatPanelTests.Bubble(chat, 0));
        Assert.Equal("join <color=#3366CC>team</color>", text.text);

        string name = null;
        text.onHrefClick.AddListener(n => name = n);
        // Click positions are the text's world position plus a mesh-local vertex position; onJoin
        // lies one unit inside the top-left corner of 'j'.
        Vector2 origin = text.rectTransform.position;
        Vector2 onJoin = (Vector2)Vertex(text, 0).position + new Vector2(1, -1);
        // Tag characters count too: 't' of team follows the opening tag, so its quad starts at
        // that length times four, and the midpoint of its first and third vertices is the quad's
        // centre.
        int link = "join <color=#3366CC>".Length * 4;
        Vector2 onLink = ((Vector2)Vertex(text, link).position + (Vector2)Vertex(text, link + 2).position) * 0.5f;

        object[] missed = ChatPanelTests.Listen(Enum_ChatEvent.TextLink_Click, () => ChatPanelTests.Click(text.gameObject, origin + onJoin));
        object[] got = ChatPanelTests.Listen(Enum_ChatEvent.TextLink_Click, () => ChatPanelTests.Click(text.gameObject, origin + onLink));

        Assert.Null(missed);
        Assert.Equal("team", name);
        Assert.Equal(new object[] { vo }, got);
    }

    [Fact]
    public void EmojiCharacterIsDrawnAsASquareQuadFromTheEmojiTable()
    {
        ChattingLogic chat = ChatPanelTests.Open();
        chat.AnalySysMsg(Enum_ChatType.Theirs, "Bob", 2, "a晡bc");
        Engine.Frame(0.1f);
        EmojiChatText text = ChatPanelTests.Content(ChatPanelTests.Bubble(chat, 0));

        // Four characters times four vertices; the emoji's quad is vertices 4 to 7.
        Assert.Equal(16, text.lastMesh.currentVertCount);
        // The emoji's quad runs bottom-left, bottom-right, top-right, top-left.
        Vector3 bottomLeft = Vertex(text, 4).position, topRight = Vertex(text, 6).position;
        Assert.Equal(topRight.x - bottomLeft.x, topRight.y - bottomLeft.y);
        // Row 晡 of the table: x 64, y 128, width 64, inset by 64 / 32 / 2 = 1.
        Assert.Equal(new Vector2(65, 129), Vertex(text, 4).uv1);
        Assert.Equal(new Vector2(127, 191), Vertex(text, 6).uv1);
        Assert.True(Vertex(text, 0).position.x < bottomLeft.x);
        Assert.True(topRight.x <= Vertex(text, 8).position.x);
        Assert.True(Vertex(text, 8).position.x < Vertex(text, 12).position.x);
    }
}
