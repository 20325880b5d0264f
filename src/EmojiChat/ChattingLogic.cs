/*
 * Runs a chat panel that stacks message bubbles in goContent and keeps the newest one in view.
 * AnalySysMsg trims the incoming text, picks a prefab by Enum_ChatType and calls ReadTalk.
 * ReadTalk instantiates the bubble, filters its words, colors and sizes it, and places it at y
 * -chatTotalHeight. It then records the bubble in chatPos and grows chatTotalHeight and the
 * content height; once the total is 2000 or more, it drops the oldest row and restacks the rest.
 * ReadTalk reads the sex last passed to setSex for text color and background, and CreateLink
 * narrows the next bubble until AnalySysMsg resets linkCount. Tab changes and the EnterChannelItem
 * event clear every bubble through cleanChatRecords.
 */
using calvadorGame;
using calvadorGame.Utils;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UGUIUIlib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;


namespace EmojiChat
{
    /// <summary>
    /// Chat panel view: bubbles are stacked top-down inside goContent, with chatTotalHeight as the
    /// running y offset for the next bubble.
    /// </summary>
    public class ChattingLogic : ViewBasic
    {
        /// <summary>
        /// Cached in GameAwake by child name. EnterChannelItemBottomCallBack looks it up again if
        /// it is null.
        /// </summary>
        private Transform transChannelList;
        public List<Toggle> tabs;
        /// <summary>
        /// Last tab object accepted by SelectTab, so clicking the tab that is already selected does
        /// not clear the records.
        /// </summary>
        private GameObject goFore;

        protected RectTransform Content;
        public InputField inputText;
        public Button sendBtn;
        public Scrollbar scrollbarVertical;
        public GameObject emojiPanel;
        public Button emojiButton;
        /// <summary>
        /// Filled in GameStart from emojiPanel, including inactive children, and each one is wired
        /// to ClickEmojiBtns.
        /// </summary>
        protected Button[] emojiBtns;
        public GameObject goprefab;
        public GameObject goprefab_left;
        public GameObject goprefab_system;
        public GameObject goContent;
        [SerializeField]
        protected GameObject systemNotice;
        [SerializeField]
        protected Sprite[] chatItemBg;
        /// <summary>
        /// Read by ReadTalk for text color and background. Any value other than Man takes the red
        /// color and the second sprite of each pair.
        /// </summary>
        protected Enum_ChatSex _sex;
        protected bool _isMine;
        [SerializeField]
        protected TextAsset emojitxt;
        /// <summary>
        /// Set at the end of every ReadTalk call and consumed by the next scrollbar change, which
        /// forces the value to 0 once.
        /// </summary>
        protected bool isAddMessage;
        /// <summary>
        /// Starts at 50, and cleanChatRecords resets it to 50. While it is below 2000, each bubble
        /// adds its row height; otherwise it is rebuilt from 50 over the rows that remain.
        /// </summary>
        protected float chatTotalHeight;
        /// <summary>
        /// Fixed 14 added to every text row height, both when a row is appended and when rows are
        /// restacked.
        /// </summary>
        protected float PlayerHeight;
        /// <summary>
        /// Padding of 20 added in full to row heights. It is scaled by percentOfHeight for the
        /// heights of wrapped bubbles.
        /// </summary>
        protected float heightOffset;
        public static Color BlueColor = new Color(0.16f, 0.62f, 1f, 1f);
        public static Color RedColor = new Color(1f, 0.43f, 0.43f, 1f);
        /// <summary>
        /// Keyed by bubble instance ID and holding each bubble's anchored position. The trim pass
        /// rewrites only y, so each row keeps its x of -5 or 10.
        /// </summary>
        protected Dictionary<int, Vector3> chatPos;
        /// <summary>
        /// 0.7 scale on heightOffset, so a wrapped bubble gets 14 extra height, and a system bubble
        /// gets 20 * 0.7 * 0.3 = 4.2.
        /// </summary>
        protected float percentOfHeight;
        /// <summary>
        /// Bubble and text built by the latest ReadTalk call. Both are overwritten on every call.
        /// </summary>
        protected GameObject tempGo;
        protected EmojiChatText tempTxt;
        /// <summary>
        /// Invoked by the send button with the input text read at click time, with no null check,
        /// so it has to be assigned before the first send.
        /// </summary>
        public CallFn<string> call_MyMSG;
        /// <summary>
        /// Incremented on every emoji click and reset when the input is empty. Together with the
        /// input length, it lets an emoji in only when the field is empty.
        /// </summary>
        private int emojiClickCount;

        /// <summary>
        /// Assigns the shared emoji asset, then hooks the tab and channel-list clicks and
        /// subscribes the two facade events that GameOnDestroy removes.
        /// </summary>
        protected override void GameAwake()
        {
            // Static assignment, so every panel instance shares it and the last panel to wake
            // decides the asset.
            EmojiChatText.emojitxt_text = emojitxt;

            tabs = new List<Toggle>();
            // Find returns null when there is no child named tabs, and the loop below then throws.
            Transform myTab = transform.Find("tabs");
            // Every child of "tabs" must carry a Toggle. A child without one adds null and throws
            // on tab.gameObject.
            for (int i = 0; i < myTab.transform.childCount; i++)
            {
                Toggle tab = myTab.transform.GetChild(i).GetComponent<Toggle>();
                tabs.Add(tab);
                // The handler is assigned with =, so it replaces any earlier onClick on that tab
                // object rather than adding to it.
                UGUIEventListener.Get(tab.gameObject).onClick = SelectTab;
            }
            

            Transform Btn_ChannelList = transform.Find("Btn_ChannelList");
            transChannelList = transform.Find("UI_Chat_ChannelList");
            UGUIEventListener.Get(Btn_ChannelList.gameObject).onClick = gotoChannelList;

            //添加“隐藏系统提示事件“
            facade.AddEvent(Enum_ChatChannelItem_Event.HiddenSystemNotice.ToString(), hiddenSystem);

            //退出子频道监听
            facade.AddEvent(Enum_ChatChannelItem_Event.EnterChannelItem.ToString(), EnterChannelItemBottomCallBack);
        }

        /// <summary>
        /// Clears the chat when a different tab turns on. Re-clicking the current tab, or a click
        /// that leaves the toggle off, changes nothing.
        /// </summary>
        private void SelectTab(GameObject e)
        {
            Toggle tog = e.GetComponent<Toggle>();
            // The toggle state is read after the click, so a click that turns a tab off returns
            // here and keeps goFore unchanged.
            if(goFore == e || !tog.isOn )
            {
                return;
            }

            goFore = e;
            cleanChatRecords();

        }

        /// <summary>
        /// Facade handler for EnterChannelItem. It switches the channel list and clears the chat,
        /// logs any exception, and returns true in every case.
        /// </summary>
        private bool EnterChannelItemBottomCallBack(object[] o)
        {
            try
            {
                if (transChannelList == null)
                {
                    transChannelList = transform.Find("UI_Chat_ChannelList");
                }
                // If the child lacks UI_Chat_ChannelList this throws into the catch, and
                // cleanChatRecords is skipped.
                transChannelList.GetComponent<UI_Chat_ChannelList>().toEnterChannelList();
                cleanChatRecords();

            }
            catch (Exception e)
            {
                DebugTool.LogError(string.Format("------------------------->{0}///{1}", e.Message, transChannelList));
            }
            return true;
        }

        /// <summary>
        /// Only dispatches EnterChannelList with no arguments; it does not show or hide
        /// transChannelList itself.
        /// </summary>
        void gotoChannelList(GameObject e)
        {
            //发送事件
            facade.DispatchEvent(new CEvent(Enum_ChatChannelItem_Event.EnterChannelList.ToString(), null));
        }


        /// <summary>
        /// Both of these throw if GameAwake found no UI_Chat_ChannelList child.
        /// </summary>
        public void showChannelList()
        {
            transChannelList.gameObject.SetActive(true);
        }
        public void hiddenChannelList()
        {
            transChannelList.gameObject.SetActive(false);
        }



        /// <summary>
        ///  组件销毁
        /// </summary>
        protected override void GameOnDestroy()
        {
            //清除“隐藏系统提示事件“
            facade.RemoveEvent(Enum_ChatChannelItem_Event.HiddenSystemNotice.ToString(), hiddenSystem);
            facade.RemoveEvent(Enum_ChatChannelItem_Event.EnterChannelItem.ToString(), EnterChannelItemBottomCallBack);
        }
        /// <summary>
        /// Runs after GameAwake. It wires the send, emoji and scrollbar handlers, then shows a
        /// short-lived placeholder bubble.
        /// </summary>
        protected override void GameStart()
        {
            emojiButton.onClick.AddListener(ClickEmojiBtn);
            // The lambda reads inputText.text at click time, so the callback gets the text as it
            // stands when the button is pressed.
            sendBtn.onClick.AddListener(() => call_MyMSG(inputText.text));


            // Passing true includes buttons on inactive children, so emojis are wired even while
            // the panel is hidden.
            emojiBtns = emojiPanel.GetComponentsInChildren<Button>(true);

            scrollbarVertical.onValueChanged.AddListener(ScrollBarValueChanged);

            for (int i = 0; i < emojiBtns.Length; i++)
            {
                if (emojiBtns[i] != null)
                {
                    UGUIEventListener.Get(emojiBtns[i].gameObject).onClick = ClickEmojiBtns;
                }
            }

            // The placeholder is parented to the panel root, not goContent, so it never enters
            // chatTotalHeight, chatPos or the trim pass.
            var obj = Object.Instantiate(goprefab_left);
            EmojiChatText maskText = obj.transform.Find("pop_img/chatContent").GetComponent<EmojiChatText>();
            maskText.text = "●●●";
            obj.transform.SetParent(this.transform);
            Material tempMat = maskText.material;
            // SetParent keeps world pose by default, so scale and position are reset to local
            // identity values afterwards.
            obj.transform.localScale = Vector2.one;
            obj.transform.localPosition = Vector2.zero;
            ShaderTools.SpecifyShader(tempMat, tempMat.shader.name);
            // The placeholder is destroyed by the timer callback after 0.3 seconds.
            TimerMgr.Register("ShowMask", 0.3f, () => Object.Destroy(obj) );
        }



        // Update is called once per frame
        protected override void GameUpdate()
        {

        }

        #region 事件

        /// <summary>
        /// Stores the values for later ReadTalk calls; bubbles already shown keep their colors.
        /// </summary>
        public void setSex(Enum_ChatSex sex, bool isMine)
        {
            _sex = sex;
            _isMine = isMine;
        }




        #endregion

        #region 运算

        /// <summary>
        /// After a bubble is added, the first scrollbar change sets the value to 0 and clears the
        /// flag, so later user scrolls pass through untouched.
        /// </summary>
        protected void ScrollBarValueChanged(float value)
        {
            DebugTool.LogWhite("Slider value:" + value + "///放大用的y坐标点:--------------------");
            if (isAddMessage)
            {
                scrollbarVertical.value = 0;
                isAddMessage = false;
            }

        }

        /// <summary>
        /// 清空聊天记录
        /// </summary>
        protected void cleanChatRecords()
        {
            try
            {
                // Same start offset as the constructor, so the next bubble lands at y -50.
                chatTotalHeight = 50;

                // 461 equals the 561 - 100 threshold in ReadTalk, so an emptied list starts
                // exactly at the height where auto-scrolling begins.
                goContent.GetComponent<RectTransform>().sizeDelta = new Vector2(
                        goContent.GetComponent<RectTransform>().sizeDelta.x, 461);

                // Object.Destroy is deferred to the end of the frame, so childCount and the
                // indices stay stable while this loop runs.
                for (int i = 0; i < goContent.transform.childCount; i++)
                {
                    Object.Destroy(goContent.transform.GetChild(i).GetComponent<RectTransform>().gameObject);
                }

            }
            catch (Exception e)
            {
                DebugTool.LogError("------------------------->" + e.Message);
            }

        }



        protected int linkCount = 0;

        /// <summary>
        /// Shrinks bubble width by 40 for each CreateLink call since the last message. For
        /// example, two links give a width of -80.
        /// </summary>
        public int width
        {
            get
            {
                return linkCount * -40;
            }
        }

        /// <summary>
        /// 创建超级链接的坐标点,默认为从0开始
        /// </summary>
        public string CreateLink(string content)
        {
            // linkCount is reset to 0 once AnalySysMsg has shown the message.
            linkCount++;
            return "创造超级链接坐标点" + content + "创造超级链接坐标点的结束";
        }


        /// <summary>
        /// 分析系统消息
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="nickName"></param>
        /// <param name="playerID"></param>
        /// <param name="content"></param>
        public void AnalySysMsg(Enum_ChatType msgType, string nickName, uint playerID, string content, IChatVO data = null)
        {
            // Whitespace-only content returns before linkCount is reset, so links created for it
            // still narrow the next shown message. A null content throws on Trim.
            if (String.IsNullOrEmpty(content.Trim())) return;

            // 250 is only an initial capacity; longer text grows the builder.
            StringBuilder textsb = new StringBuilder(250);
            textsb.Append(content.Trim());
            switch (msgType)
            {
                //自己
                case Enum_ChatType.Mine:
                    // Own messages use goprefab and also empty the input field once the bubble
                    // exists.
                    ReadTalk(goprefab, textsb.ToString(), nickName, playerID, (int)Enum_ChatType.Mine, data);

                    inputText.text = "";
                    break;
                case Enum_ChatType.Theirs:

                    ReadTalk(goprefab_left, textsb.ToString(), nickName, playerID, (int)Enum_ChatType.Theirs, data);
                    break;
                case Enum_ChatType.System:
                    ReadTalk(goprefab_system, textsb.ToString(), nickName, playerID, (int)Enum_ChatType.System, data);
                    // Runs before linkCount is reset, so the popup's width shrinks by 40 per link
                    // just like the bubble's.
                    SystemNotice(textsb.ToString()); 

                    break;

                //只在聊天框内显示,不弹出
                case Enum_ChatType.System2:
                    ReadTalk(goprefab_system, textsb.ToString(), nickName, playerID, (int)Enum_ChatType.System2, data);
                    break;
                // Other types show nothing, but linkCount is still reset below.
                default:
                    break;
            }
            linkCount = 0;
        }
        /// <summary>
        /// Matches when emojiname= is followed by a character other than a quote or space, or by an
        /// optional quote, up to two digits 1-9 and a quote, or by the literal "]]. The surrounding
        /// .* with Singleline lets the match sit anywhere across lines. For example,
        /// addFaceName("3") gives emojiname=3&gt;, which matches through the first alternative.
        /// </summary>
        static readonly Regex emojiRegex = new Regex(@".*emojiname=([^"" ]|("")?[1-9]{0,2}""|(""]])).*", RegexOptions.Singleline);

        /// <summary>
        /// Applied by ReadTalk to the filtered text, so a filter that alters the tag also changes
        /// whether a message counts as emoji.
        /// </summary>
        protected bool HasEmoji(String content)
        {
            return emojiRegex.IsMatch(content);
        }

        #region--------------------接力用内容---------------------

        /// <summary>
        /// 输入内容。转换文本行高
        /// </summary>
        /// <param name="text">输入文本</param>
        /// <param name="type">左右</param>
        protected virtual void ReadTalk(GameObject go, string text, string nickName, uint playerID, int type, IChatVO data = null,bool addLink=true)
        {
            //生成对象
            tempGo = GameObject.Instantiate(go);
            // SetParent keeps world pose by default, which is why scale and z are reset right
            // after.
            tempGo.transform.SetParent(goContent.transform);

            tempGo.transform.localScale = Vector3.one;
            tempGo.transform.localPosition =
                new Vector3(tempGo.transform.localPosition.x, tempGo.transform.localPosition.y, 0);

            UI_Chat_Head head = tempGo.addCompTo<UI_Chat_Head>();
            // The head supplies the text width and start positions that every layout branch below
            // uses.
            head.setNickName(nickName, playerID, type);
            //聊天文本节点
            tempTxt = tempGo.transform.FindChild("pop_img/chatContent").GetComponent<EmojiChatText>();
            
            #region 屏蔽词
            // The raw text is set first, so it is shown unfiltered when no filter is installed.
            // The filter always gets the original text, not the trimmed builder result.
            tempTxt.text = text;
            if (ChatBase.WordFilter.FilterFn != null)
            {
                tempTxt.text = ChatBase.WordFilter.FilterFn(text);
            }
            #endregion

            //天空行
            bool hasEmoji = HasEmoji(tempTxt.text);
            // Emoji messages get font size 100 and later hide the bubble background; plain text
            // gets size 20.
            if (hasEmoji)
            {
                tempTxt.fontSize = 100;
                tempTxt.isEmoji = true;
            }
            else
            {
                tempTxt.fontSize = 20;
                tempTxt.isEmoji = false;
            }
               

            //添加超级链接
            if ((data != null)&& addLink)
            {
                // Each bubble gets its own listener, which ignores the click arguments and
                // dispatches TextLink_Click carrying the message's IChatVO.
                tempTxt.onHrefClick.AddListener(
					(args) => { Facade.instance.DispatchEvent(new CEvent(Enum_ChatEvent.TextLink_Click.ToString(), new object[] { data })); });
            }

            //设置左右显示以及边框

            if (type == (int)Enum_ChatType.Mine)
            {
                // Own bubbles sit at x -5 and all others at x 10. y is -chatTotalHeight, so each
                // bubble lands below the previous one.
                tempGo.GetComponent<RectTransform>().anchoredPosition =
                    new Vector3(-5, -chatTotalHeight, 0);

                if (_sex == Enum_ChatSex.Man)
                {
                    tempTxt.color = BlueColor;
                    tempGo.transform.FindChild("pop_img").GetComponent<Image>().overrideSprite = chatItemBg[4];
                }
                else
                {
                    tempTxt.color = RedColor;
                    tempGo.transform.FindChild("pop_img").GetComponent<Image>().overrideSprite = chatItemBg[5];
                }

                head.SetColor(tempTxt.color);
            }
            else if (type == (int)Enum_ChatType.Theirs)
            {
                tempGo.GetComponent<RectTransform>().anchoredPosition =
                    new Vector3(10f, -chatTotalHeight, 0);
                if (_sex == Enum_ChatSex.Man)
                {
                    tempTxt.color = BlueColor;
                    tempGo.transform.FindChild("pop_img").GetComponent<Image>().overrideSprite = chatItemBg[0];
                }
                else
                {
                    tempTxt.color = RedColor;
                    tempGo.transform.FindChild("pop_img").GetComponent<Image>().overrideSprite = chatItemBg[1];
                }

                head.SetColor(tempTxt.color);
            }
            else
            {
                // System types keep the prefab's text color and background and are only
                // positioned.
                tempGo.GetComponent<RectTransform>().anchoredPosition =
                    new Vector3(10f, -chatTotalHeight, 0);
            }

            // Emoji bubbles hide the background image, and their row height is counted as a fixed
            // value further below.
            if (hasEmoji)
            {
                tempGo.transform.FindChild("pop_img").GetComponent<Image>().enabled = false;
            }
            else
            {
                tempGo.transform.FindChild("pop_img").GetComponent<Image>().enabled = true;
            }

            tempTxt.alignment = TextAnchor.UpperLeft;
            RectTransform rimg = tempGo.transform.FindChild("pop_img").GetComponent<RectTransform>();
            // Wrapping case: the text is wider than its rect. The bubble width becomes 580 minus
            // the head text width, and its height is preferredHeight + 14. For example,
            // preferredHeight 48 gives 62, or 52.2 for system types. The text rect is 40 narrower
            // than the bubble.
            if (tempTxt.preferredWidth > tempTxt.rectTransform.sizeDelta.x)
            {
                if (type == (int)Enum_ChatType.Mine)
                {
                    rimg.sizeDelta = new Vector2(580 - head.getTextWid(), tempTxt.preferredHeight + heightOffset * percentOfHeight);
                    tempTxt.alignment = TextAnchor.UpperLeft;
                    rimg.anchoredPosition = (head.getWordsPosStartMine_img()) + new Vector2(-10, 0);

                    tempTxt.rectTransform.anchoredPosition = (head.getWordsPosStartMine_img()) + new Vector2(-30, -10);
                    tempTxt.rectTransform.sizeDelta = (rimg.sizeDelta - new Vector2(40, 0));

                    // Own text finally sits 25 left of and 5 below the bubble, and the bubble sits
                    // 10 left of the head start.
                    tempTxt.rectTransform.anchoredPosition = rimg.anchoredPosition - new Vector2(25, 5);
                }
                else if (type == (int)Enum_ChatType.Theirs)
                {
                    rimg.sizeDelta = new Vector2(580 - head.getTextWid(), tempTxt.preferredHeight + heightOffset * percentOfHeight);
                    tempTxt.alignment = TextAnchor.UpperLeft;
                    rimg.anchoredPosition = head.getWordsPosStartOthers() + new Vector2(10, 0);

                    tempTxt.rectTransform.anchoredPosition = (head.getWordsPosStartOthers()) + new Vector2(35, -5);
                    tempTxt.rectTransform.sizeDelta = (rimg.sizeDelta - new Vector2(40, 0));

                    // Others' and system text finally sits 25 right of and 10 below the bubble.
                    tempTxt.rectTransform.anchoredPosition = rimg.anchoredPosition + new Vector2(25, -10);
                }
                else if (type == (int)Enum_ChatType.System || type == (int)Enum_ChatType.System2)
                {
                    rimg.sizeDelta = new Vector2(580 - head.getTextWid(), tempTxt.preferredHeight + heightOffset * percentOfHeight * 0.3f);
                    rimg.anchoredPosition = head.getWordsPosStartOthers() + new Vector2(10, 0);

                    tempTxt.rectTransform.anchoredPosition = head.getWordsPosStartOthers() + new Vector2(35, -5);
                    tempTxt.rectTransform.sizeDelta = (rimg.sizeDelta - new Vector2(40, 0));

                    tempTxt.rectTransform.anchoredPosition = rimg.anchoredPosition + new Vector2(25, -10);

                }

            }
            else
            {
                // Single-line case: the width is preferredWidth + 40 plus the link shrink, and the
                // height is 1.4x preferredHeight. For example, width 120 and height 24 with one
                // link give 120 by 33.6.
                rimg.sizeDelta =
                    new Vector2(tempTxt.preferredWidth + 40 + width, tempTxt.preferredHeight * 1.4f);

                // Emoji text fills the bubble and is raised 25. System messages with emoji keep
                // the prefab positions in this branch.
                if (hasEmoji)
                {
                    if (type == (int)Enum_ChatType.Mine)
                    {
                        tempTxt.alignment = TextAnchor.UpperRight;
                        rimg.anchoredPosition = head.getWordsPosStartMine_img();
                        tempTxt.rectTransform.sizeDelta = (rimg.sizeDelta);
                        tempTxt.rectTransform.anchoredPosition =
                            (rimg.anchoredPosition + new Vector2(0, 25));
                    }
                    else if (type == (int)Enum_ChatType.Theirs)
                    {
                        tempTxt.alignment = TextAnchor.UpperLeft;
                        rimg.anchoredPosition = head.getWordsPosStartOthers();
                        tempTxt.rectTransform.sizeDelta = (rimg.sizeDelta);
                        tempTxt.rectTransform.anchoredPosition =
                            (rimg.anchoredPosition + new Vector2(0, 25));

                    }
                }
                else
                {
                    // Plain text fills the bubble, offset 15 right and 5 down, or 7 down for
                    // system types.
                    if (type == (int)Enum_ChatType.Mine)
                    {
                        tempTxt.alignment = TextAnchor.UpperLeft;
                        rimg.anchoredPosition = (head.getWordsPosStartMine_img()) + new Vector2(-10, 0);
                        tempTxt.rectTransform.sizeDelta = (rimg.sizeDelta);
                        tempTxt.rectTransform.anchoredPosition =
                           (rimg.anchoredPosition + new Vector2(15, -5));
                    }
                    else if (type == (int)Enum_ChatType.Theirs)
                    {
                        tempTxt.alignment = TextAnchor.UpperLeft;
                        rimg.anchoredPosition = (head.getWordsPosStartOthers()) + new Vector2(10, 0);
                        tempTxt.rectTransform.sizeDelta = rimg.sizeDelta;
                        tempTxt.rectTransform.anchoredPosition =
                            (rimg.anchoredPosition + new Vector2(15, -5));
                    }
                    else if (type == (int)Enum_ChatType.System || type == (int)Enum_ChatType.System2)
                    {
                        rimg.anchoredPosition = (head.getWordsPosStartOthers()) + new Vector2(10, 0);
                        tempTxt.rectTransform.sizeDelta = rimg.sizeDelta;
                        tempTxt.rectTransform.anchoredPosition =
                            (rimg.anchoredPosition + new Vector2(15, -7));
                    }

                }
            }
            DebugTool.Log(rimg.name + "//45//68//" + rimg.anchoredPosition);
            tempGo.SetActive(true);
            // Marks the mesh for rebuild so the new font size, color and rect take effect.
            tempTxt.SetVerticesDirty();

            // Stored before chatTotalHeight grows, so the entry holds this bubble's own top y.
            if (!chatPos.ContainsKey(tempGo.GetInstanceID()))
            {
                chatPos.Add(tempGo.GetInstanceID(), tempGo.GetComponent<RectTransform>().anchoredPosition);

            }

            float rowHeight = 0;
            //设置删除当前对话项子列条目超出限制的第一个子列
            if (chatTotalHeight < 2000)
            {
                if (hasEmoji)
                {
                    rowHeight = 110;
                }
                else
                {
                    rowHeight = tempTxt.preferredHeight + heightOffset + PlayerHeight + 25;
                }

                chatTotalHeight += rowHeight;
                // The content only grows here; it shrinks only in the trim branch or in
                // cleanChatRecords.
                if (chatTotalHeight > goContent.GetComponent<RectTransform>().sizeDelta.y)
                {
                    goContent.GetComponent<RectTransform>().sizeDelta = new Vector2(
                        goContent.GetComponent<RectTransform>().sizeDelta.x, chatTotalHeight);
                }


            }
            else
            {
                // Trim case at 2000 or more: the oldest child is removed, and every remaining row,
                // the new one included, is restacked from 50.
                chatTotalHeight = 50;
                RectTransform oldestRow = goContent.transform.GetChild(0).GetComponent<RectTransform>();

                if (chatPos.ContainsKey(tempGo.GetInstanceID()))
                {
                    chatPos.Remove(oldestRow.gameObject.GetInstanceID());
                }

                goContent.GetComponent<RectTransform>().sizeDelta = new Vector2(
                    goContent.GetComponent<RectTransform>().sizeDelta.x, chatTotalHeight);
                oldestRow.SetParent(null);
                Object.Destroy(oldestRow.gameObject);

                // The removed row is detached at once, so a second trim in the same frame takes the
                // next row. The newly added bubble is the last child, so it is repositioned too.
                for (int i = 0; i < goContent.transform.childCount; i++)
                {
                    RectTransform row = goContent.transform.GetChild(i).GetComponent<RectTransform>();

                    // Every remaining child needs a chatPos entry, or the indexer throws
                    // KeyNotFoundException.
                    chatPos[row.gameObject.GetInstanceID()] = new Vector3(chatPos[row.gameObject.GetInstanceID()].x, -chatTotalHeight, 0);
                    row.anchoredPosition = chatPos[row.gameObject.GetInstanceID()];

                    DebugTool.Log(row.name+ "///" + "刷新上移-原来的id坐标点" + "////" + row.anchoredPosition);

                    EmojiChatText rowText = row.transform.Find("pop_img/chatContent").GetComponent<EmojiChatText>();
                    if (rowText.isEmoji)
                    {
                        // Restacked emoji rows count 120, while newly appended ones count 110, so
                        // spacing can change after a trim.
                        rowHeight = 120;
                        
                    }
                    else
                    {
                        rowHeight = rowText.preferredHeight + heightOffset + PlayerHeight + 25;
                    }
                    chatTotalHeight += rowHeight;
                }
                goContent.GetComponent<RectTransform>().sizeDelta = new Vector2(
                    goContent.GetComponent<RectTransform>().sizeDelta.x, chatTotalHeight);
            }


            //如果画布超过了限制--则滚动到最新
            if (goContent.GetComponent<RectTransform>().rect.height > 561 - 100)
            {
                float scrollY = goContent.GetComponent<RectTransform>().rect.height - (561 - 100);

                goContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(goContent.GetComponent<RectTransform>().anchoredPosition.x, scrollY);
            }
            // Tells ScrollBarValueChanged to force the scrollbar to 0 on its next change.
            isAddMessage = true;
        }




        #endregion

        #endregion

        /// <summary>
        /// Toggles the emoji panel; the button stays wired for the panel's lifetime.
        /// </summary>
        protected void ClickEmojiBtn()
        {
            emojiPanel.SetActive(!emojiPanel.activeSelf);

        }

        /// <summary>
        /// An emoji goes in only when the input is empty, and the field is then locked. Example:
        /// empty input, click → the text becomes the emoji and the field becomes non-interactable;
        /// a second click sees length above 0 and a count of 1, so it returns.
        /// </summary>
        protected void ClickEmojiBtns(GameObject go)
        {
            string data = go.GetComponentInChildren<EmojiChatText>().text;
            emojiClickCount++;
            if (inputText.text.Length > 0)
            {
                if (emojiClickCount > 0)
                {
                    return;
                }
            }
            if (inputText.text.Length < 1)
            {
                emojiClickCount = 0;
            }
            if (inputText.text.Length < 1)
            {
                inputText.text += data;
                inputText.interactable = false;
                return;
            }
            if (!inputText.interactable)
            {
                inputText.text += data;
            }
        }

        protected string addFaceName(string faceName)
        {
            // The tag carries emojiname followed by the face name, which emojiRegex matches
            // whenever the name starts with a character other than a quote or space.
            return "<quad width=100 height=100 emojiname=" + faceName + ">";
        }


        //---------- 系统提示区--------------//

        protected bool hiddenSystem(object[] args)
        {
            // The null check lets the event arrive when no notice object is assigned. The handler
            // returns true either way.
            if (systemNotice != null)
            {
                systemNotice.SetActive(false);
            }
            return true;
        }
        protected void SystemNotice(string msg)
        {
            // Unlike hiddenSystem, this has no null check, so a System message throws if
            // systemNotice is unassigned.
            systemNotice.SetActive(true);

            GameObject go = systemNotice.transform.Find("pop_img").gameObject;

            GameObject subgo = systemNotice.transform.Find("pop_img/chatContent").gameObject;
            EmojiChatText textsys = subgo.GetComponent<EmojiChatText>();
            textsys.text = msg;
            // The background height is text height + 20 + 20; for example, a preferredHeight of 24
            // gives 64.
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(go.GetComponent<RectTransform>().sizeDelta.x, textsys.preferredHeight + heightOffset + 20);

            // Overflowing text widens the rect by 50, otherwise the width is preferredWidth + 50,
            // each less 40 per link. For example, rect 300 and preferredWidth 320 give 350 with no
            // links; the height is preferredHeight + 14.
            if (textsys.preferredWidth + 20 > textsys.rectTransform.sizeDelta.x)
            {
                subgo.GetComponent<RectTransform>().sizeDelta =
                new Vector2(textsys.rectTransform.sizeDelta.x + 50 + width, textsys.preferredHeight + heightOffset * percentOfHeight);
            }
            else
            {
                subgo.GetComponent<RectTransform>().sizeDelta = new Vector2(textsys.preferredWidth + 50 + width, textsys.preferredHeight + heightOffset * percentOfHeight);
            }

            subgo.SetActive(true);

            textsys.SetVerticesDirty();
        }









        /// <summary>
        /// Sets the defaults that ReadTalk, SystemNotice and cleanChatRecords read. The constructor
        /// runs before any Game* hook on the instance.
        /// </summary>
        public ChattingLogic()
        {
            chatTotalHeight = 50f;
            PlayerHeight = 14f;
            heightOffset = 20f;
            chatPos = new Dictionary<int, Vector3>();
            percentOfHeight = 0.7f;
        }





    }
}
