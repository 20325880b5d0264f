/*
 * Shows a chat sender's nickname and makes it clickable to view that player. setNickName stores
 * the name, id and type, writes the name and attaches the link. A click briefly shows a clone of
 * the text filled with spaces, then dispatches a ClickHead event with the player id and type. The
 * width helpers estimate the name's extent from its length.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using calvadorGame;
using EmojiChat;

public class UI_Chat_Head : ViewBasic
{
    Transform _content;
    Text _name_txt;

    RectTransform _content_RectTransform;

    string _nickname;
    uint _playerID;

    int type;
    bool ctrPos;

    protected override void GameAwake()
    {
        _content = transform.Find("name_txt");
        _content_RectTransform = _content.GetComponent<RectTransform>();
        _name_txt = _content.GetComponent<Text>();
    }
    protected override void GameOnDestroy()
    {
    }
    /// <summary>
    /// Estimates width as character count times font size; for example, 4 characters at size 20
    /// give 80.
    /// </summary>
    public float getTextWid()
    {
        return _name_txt.text.Length * _name_txt.fontSize;
    }
    /// <summary>
    /// Places a point that far left of the name's anchored x; getWordsPosStartOthers places it that
    /// far right.
    /// </summary>
    public Vector2 getWordsPosStartMine_img()
    {
        return new Vector2(_content_RectTransform.anchoredPosition.x - _name_txt.text.Length * _name_txt.fontSize, 0);
    }
    public Vector2 getWordsPosStartOthers()
    {
        return new Vector2(_content_RectTransform.anchoredPosition.x + _name_txt.text.Length * _name_txt.fontSize, 0);
    }
    protected override void GameStart()
    {
        updateNickname();

    }
    public void setNickName(string nickname, uint playerID, int type, bool ctrPos = true)
    {
        this._nickname = nickname;
        this._playerID = playerID;
        this.type = type;
        this.ctrPos = ctrPos;
        updateNickname();
        //对齐方式
        if (this.type == 0)
            _name_txt.alignment = TextAnchor.UpperRight;
        else
            _name_txt.alignment = TextAnchor.UpperLeft;
    }

    void initHrefClickToWatchOther()
    {
        // A Button on the name text stops the link from being created.
        if (_name_txt == null || _name_txt.GetComponent<Button>() != null)
            return;
        CreateLink(_name_txt, onClickToWatchOther);
    }
    void updateNickname()
    {
        if (_name_txt != null)
        {
            _name_txt.text = _nickname;
            //执行 查看他人
            initHrefClickToWatchOther();
        }
    }

    protected override void GameUpdate()
    {

    }

    /// <summary>
    /// _findFriend is set only by CreateLink, so this needs the link to exist first.
    /// </summary>
    public void SetColor(Color color)
    {
        _name_txt.color = color;
        _findFriend.color = color;
    }

    Text _findFriend;
    //点击头像事件
    public void CreateLink(Text text, VoidDelegate onClickBtn)
    {
        if (text == null)
            return;
        // The clone becomes a child stretched over the name text and stays hidden until a click.
        _findFriend = GameObject.Instantiate(text);
        _findFriend.name = ("findFriend");
        _findFriend.transform.SetParent(text.transform);
        RectTransform LinkRt = _findFriend.rectTransform;
        LinkRt.anchoredPosition3D = Vector3.zero;
        LinkRt.offsetMax = Vector2.zero;
        LinkRt.offsetMin = Vector2.zero;
        LinkRt.anchorMax = Vector2.one;
        LinkRt.anchorMin = Vector2.zero;

        _findFriend.text = ("     ");
        // Five spaces are measured, then enough groups are added to roughly match the name's
        // width: a 100-wide name with 20-wide groups rounds to 5 groups, or 25 spaces.
        var oneword_w = _findFriend.preferredWidth;
        //用空格填充整行,这样按钮就是一整行（不要把ContentSizeFitter的Horizontal Fit设置为PreferredSize,否则会自动换行的 这里文字是向左对齐的,所以可行）

        var num = Mathf.Round(text.preferredWidth / oneword_w);
        for (int i = 1; i < num; i++)
            _findFriend.text += "     ";
        _findFriend.transform.localScale = Vector3.one;
        _findFriend.transform.localRotation = Quaternion.identity;
        _findFriend.gameObject.SetActive(false);
        // The click listener goes on the original text object, not on the clone.
        UGUIBtnListener.Get(text.gameObject, "onClickLinkBtn", false).onClicked = onClickBtn;
    }

    void onClickToWatchOther(GameObject o)
    {
        DebugTool.LogYellow("观看他人个人信息:" + o.GetComponent<Text>().text);
        _findFriend.gameObject.SetActive(true);

        // The callback registered with TimerMgr hides the clone and raises ClickHead with the
        // stored player id and type.
        TimerMgr.Register("findFriend", 0.1f, delegate
        {
            _findFriend.gameObject.SetActive(false);
            facade.DispatchEvent(new CEvent(Enum_ChatEvent.ClickHead.ToString(), _playerID, type));
        });
    }
}
