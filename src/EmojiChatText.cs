/*
 * Renders chat text in which marked spans become clickable links and some characters are drawn as
 * square emoji quads. Start rewrites text once through GetOutputText, which strips the link
 * markers, colours the link text and records each link's vertex range in _hrefInfos.
 * OnPopulateMesh rebuilds the mesh from the text generator and replaces the quads of characters
 * found in the emoji table. It then turns each link's vertex range into local-space boxes.
 * OnPointerClick tests a click against those boxes and raises onHrefClick with the link's name.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class EmojiChatText : Text, IPointerClickHandler
{
    /// <summary>
    /// Link records rebuilt by GetOutputText; their boxes are refilled on every OnPopulateMesh, so
    /// they stay empty until the first mesh build.
    /// </summary>
    readonly List<HrefInfo> _hrefInfos = new List<HrefInfo>();
    /// <summary>
    /// Shared by every instance; GetOutputText resets its length before each use.
    /// </summary>
    private static readonly StringBuilder _textBuilder = new StringBuilder();
    //匹配超链接文本的正则表达式
    private static readonly Regex _hrefRegex = new Regex("创造超级链接坐标点((.*?))创造超级链接坐标点的结束", RegexOptions.Singleline);

    /// <summary>
    /// Serialized so listeners can be set in the Inspector; invoked with the HrefInfo.name of the
    /// clicked link.
    /// </summary>
    [SerializeField]
    private HrefClickEvent _onHrefClick = new HrefClickEvent();
    public HrefClickEvent onHrefClick
    {
        get { return _onHrefClick; }
        set { _onHrefClick = value; }
    }
    public bool isEmoji = false;
    /// <summary>
    /// Tab-separated emoji table read by the first OnPopulateMesh of any instance; it must be
    /// assigned before then, and later changes are not read because the parsed dictionary is cached
    /// statically.
    /// </summary>
    public static TextAsset emojitxt_text;
    /// <summary>
    /// One emoji's source square: x, y and width come from the table and feed uv1, while length is
    /// filled in per match.
    /// </summary>
    struct ImgInfo
    {
        public float x;
        public float y;
        public float width;
        /// <summary>
        /// The matched length in characters.
        /// </summary>
        public int length;
    }
    /// <summary>
    /// Keyed by the table's second column; built once and shared by all instances.
    /// </summary>
    private static Dictionary<string, ImgInfo> imgInfoDic;
    /// <summary>
    /// Scratch quad reused for every AddUIVertexQuad call.
    /// </summary>
    private readonly UIVertex[] _tempVerts = new UIVertex[4];

    //获取字符串
    protected string GetOutputText(string text)
    {
        // Copies text into _textBuilder, replacing each marker-delimited span with its inner text
        // wrapped in a colour tag, and records a link for it. Groups 1 and 2 capture the same
        // inner text, so the link name equals the shown text.
        _textBuilder.Length = 0;
        _hrefInfos.Clear();
        var indexText = 0;
        foreach (Match match in _hrefRegex.Matches(text))
        {
            _textBuilder.Append(text.Substring(indexText, match.Index - indexText));
            _textBuilder.Append("<color=#3366CC>");

            var group = match.Groups[1];
            // Vertex indices assume four vertices per character of the rewritten string, tags
            // included. For example, with two characters before the span the builder holds 17
            // characters after the opening tag, so a 3-character link gets startIndex 68 and
            // endIndex (17+3-1)*4+3 = 79.
            var hrefInfo = new HrefInfo
            {
                startIndex = _textBuilder.Length * 4, // 超链接里的文本起始顶点索引
                endIndex = (_textBuilder.Length + match.Groups[2].Length-1) * 4 + 3,
                name = group.Value
            };
            _hrefInfos.Add(hrefInfo);
            _textBuilder.Append(match.Groups[2].Value);
            _textBuilder.Append("</color>");
            // Copying resumes after the closing marker; the tail after the last match is appended
            // below, so text with no match comes back unchanged.
            indexText = match.Index + match.Length;
        }
        _textBuilder.Append(text.Substring(indexText, text.Length - indexText));
        return _textBuilder.ToString();
    }

    /// <summary>
    /// Converts the click into the rect's local space, the space the boxes are built in, and
    /// invokes the handler for the first link whose box contains it; a miss does nothing.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        Vector2 lp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position,
            eventData.pressEventCamera, out lp);
        foreach (var hrefInfo in _hrefInfos)
        {
            var boxes = hrefInfo.boxes;
            for (var i = 0; i < boxes.Count; ++i)
            {
                if (boxes[i].Contains(lp)) { 
                    _onHrefClick.Invoke(hrefInfo.name);
                    return;
                }
            }
        }
    }
    public override void SetVerticesDirty()
    {
        base.SetVerticesDirty();
    }
    protected override void OnEnable()
    {
        base.OnEnable();

    }
    protected override void Start()
    {
        base.Start();
        // Runs once, so markers in text assigned after Start are not converted and _hrefInfos
        // keeps the links found in the first text.
        var outputText = GetOutputText(this.text);

        this.text = outputText;
    }

    //修改顶点缓存,给图片留出位置
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        if (font == null)
        {
            return;
        }

        // Parses the table once: the first line is skipped, blank lines are ignored, and columns
        // 1, 3, 4 and 5 give key, x, y and width. A duplicate key makes Dictionary.Add throw, and
        // a non-numeric field makes float.Parse throw.
        if (imgInfoDic == null)
        {
            imgInfoDic = new Dictionary<string, ImgInfo>();

            var splitText = Regex.Split(emojitxt_text.text, "\n", RegexOptions.Compiled);
            for (int i = 1; i < splitText.Length; i++)
            {
                var line = splitText[i];
                if (line == null || line == "" || line == "\r")
                    continue;
                var lineSplit = line.Split('\t');
                ImgInfo imgInfo;
                imgInfo.x = float.Parse(lineSplit[3]);
                imgInfo.y = float.Parse(lineSplit[4]);
                imgInfo.width = float.Parse(lineSplit[5]);
                imgInfo.length = 0;
                imgInfoDic.Add(lineSplit[1], imgInfo);
            }
        }
        // Maps a character index in text to the emoji drawn there; it is later looked up by vertex
        // index / 4, which assumes one quad per character.
        var newPosImgs = new Dictionary<int, ImgInfo>();//记录新的开始位置;

        //预处理
        if (supportRichText)
        {
            // Each match that is also a table key is recorded with its match length; with rich
            // text off, no emoji are drawn.
            var matches = Regex.Matches(text, @"晡");
            for (var i = 0; i < matches.Count; i++)
            {
                //找到开始字符
                ImgInfo imgInfo;
                if (imgInfoDic.TryGetValue(matches[i].Value, out imgInfo))
                {
                    imgInfo.length = matches[i].Length;
                    newPosImgs.Add(matches[i].Index, imgInfo);
                }
            }
        }
        m_DisableFontTextureRebuiltCallback = true;

        var rectSize = rectTransform.rect.size;// 获得父类的文本框大小
        var settings = GetGenerationSettings(rectSize);//根据配置,生成的绘制配置(参考这个类是什么作用，好像是根据其他数据，生成该行的顶点信息)
        cachedTextGenerator.Populate(text, settings);//设置顶点

        var rect = rectTransform.rect;
        var textAnchorPivot = GetTextAnchorPivot(alignment);//文字锚点
        var roundingOffset = Vector2.zero;
        roundingOffset.x = Mathf.Lerp(rect.xMin, rect.xMax, textAnchorPivot.x);
        roundingOffset.y = Mathf.Lerp(rect.yMin, rect.yMax, textAnchorPivot.y);
        // Non-zero only when pixel snapping moves the anchor point; in that case the first branch
        // below copies quads unchanged and draws no emoji.
        var drawingOffset = PixelAdjustPoint(roundingOffset) - roundingOffset;
        var verts = cachedTextGenerator.verts;//获取顶点缓存
        var unitsPerPixel = 1 / pixelsPerUnit;//像素单位
        // The last four generated vertices are left out of both loops.
        var vertCount = verts.Count - 4;//顶点数量

        toFill.Clear();//一旦考虑到顶点数量，需要清理一次,重新填充
        if (drawingOffset != Vector2.zero)
        {
            for (var i = 0; i < vertCount; ++i)
            {
                var indexVertCount = i & 3;//按4取余
                _tempVerts[indexVertCount] = verts[i];//当前有多少图片,就有多少个4
                _tempVerts[indexVertCount].position *= unitsPerPixel;//像素比例位置
                _tempVerts[indexVertCount].position.x += drawingOffset.x;
                _tempVerts[indexVertCount].position.y += drawingOffset.y;
                if (indexVertCount == 3)
                {
                    toFill.AddUIVertexQuad(_tempVerts);
                }
            }
        }
        else
        {
            // imgOffsetX is the left shift for the current line, imgTotalOffsetX collects the
            // shift for the next line, and currentMaxY is the bottom of the current row; a quad
            // whose top lies below it starts a new line.
            var imgOffsetX = 0f;
            var imgTotalOffsetX = 0f;
            var currentMaxY = 0f;
            if (vertCount > 0)
            {
                currentMaxY = verts[3].position.y;
            }

            for (var i = 0; i < vertCount; ++i)
            {
                ImgInfo imageInfo;
                var indexVerts = i / 4; //当前替换字符正在循环第几个
                if (newPosImgs.TryGetValue(indexVerts, out imageInfo))
                {
                    // The quad is widened by three glyph widths and then trimmed so its width
                    // equals its height. For example, a glyph 10 wide and 24 high gets oneSpace
                    // 30, width 40, diffSpace 16, and ends 24 by 24.
                    var oneSpace = (verts[i + 1].position.x - verts[i].position.x) * 3;//计算每行第五个由于空格导致字符绘制缺失误差
                    // The generator's four vertices are stored in reverse order, so _tempVerts[2]
                    // and _tempVerts[1] are the right-hand corners that get moved.
                    _tempVerts[3] = verts[i];
                    _tempVerts[2] = verts[i + 1];
                    _tempVerts[1] = verts[i + 2];
                    _tempVerts[0] = verts[i + 3];

                    _tempVerts[2].position += new Vector3(oneSpace, 0f, 0);
                    _tempVerts[1].position += new Vector3(oneSpace, 0f, 0);

                    var diffSpace = (_tempVerts[2].position.x - _tempVerts[3].position.x) -
                            (_tempVerts[2].position.y - _tempVerts[1].position.y);//让图片为方形

                    _tempVerts[2].position -= new Vector3(diffSpace, 0, 0);
                    _tempVerts[1].position -= new Vector3(diffSpace, 0, 0);

                    var tempImgOffsetX = 0f;
                    // The image's top compared with the tracked row bottom detects a wrap; on a
                    // wrap, the offset collected on the previous line becomes this line's shift.
                    if (verts[i].position.y < currentMaxY)//如果已经换行
                    {
                        //上一个图的偏移已经用过了
                        imgOffsetX = imgTotalOffsetX;
                        imgTotalOffsetX = 0;
                        currentMaxY = verts[i + 3].position.y;//第四个顶点的y值,并且作为换行临界值来进行判断
                    }
                    //为什么需要两个值----因为当前图片需要两个图片总偏移的差距,并用作下个一图片判断
                    tempImgOffsetX = imgOffsetX;
                    int index = 0;
                    // Walks the match's later characters from last to second. The first one still
                    // on the image's row adds its gap to the image's right edge to imgOffsetX, and
                    // index keeps the earliest one that wrapped. For a one-character match the
                    // loop does not run and index stays 0.
                    for (var j = imageInfo.length - 1; j > 0; j--)
                    {
                        if (verts[i + j * 4].position.y >= verts[i + 3].position.y)
                        {
                            imgOffsetX += verts[i + j * 4 + 1].position.x - _tempVerts[2].position.x;
                            break;
                        }
                        index = i + 4 * j;
                    }

                    if (index > 0)
                    {
                        // When a wrap was found and a quad follows the match, imgTotalOffsetX
                        // becomes the distance from the wrapped character to that next quad, for
                        // use on the next line.
                        if (i + imageInfo.length * 4 < verts.Count)//当前字符的某长+替换字符串有没有在同一行
                        {
                            imgTotalOffsetX = verts[i + imageInfo.length * 4].position.x - verts[index].position.x;
                        }
                    }
                    // The image moves by the offset as it stood before this image, kept in
                    // tempImgOffsetX, while imgOffsetX already holds the shift for the characters
                    // after it.
                    for (var j = 0; j < 4; j++)
                    {
                        _tempVerts[j].position -= new Vector3(tempImgOffsetX, 0, 0);
                    }
                    _tempVerts[0].position *= unitsPerPixel;
                    _tempVerts[1].position *= unitsPerPixel;
                    _tempVerts[2].position *= unitsPerPixel;
                    _tempVerts[3].position *= unitsPerPixel;

                    // Insets the sampled square by width/64 on each side: a width of 0.5 gives
                    // 0.0078125, so corners run from x+0.0078125 to x+0.4921875. The values go to
                    // uv1, leaving the generated uv0 as it is.
                    var offset = newPosImgs[indexVerts].width / 32 / 2;
                    //UV值设置，4个顶点坐标总共是（0,0）（0,1）（1,1）（1,0），但是会根据实际显示裁剪uv坐标，所以不一定是这几个数，也有可能被裁剪成0.3
                    _tempVerts[0].uv1 = new Vector2(newPosImgs[indexVerts].x + offset, newPosImgs[indexVerts].y + offset);
                    _tempVerts[1].uv1 = new Vector2(newPosImgs[indexVerts].x - offset + newPosImgs[indexVerts].width, newPosImgs[indexVerts].y + offset);
                    _tempVerts[2].uv1 = new Vector2(newPosImgs[indexVerts].x - offset + newPosImgs[indexVerts].width, newPosImgs[indexVerts].y - offset + newPosImgs[indexVerts].width);
                    _tempVerts[3].uv1 = new Vector2(newPosImgs[indexVerts].x + offset, newPosImgs[indexVerts].y - offset + newPosImgs[indexVerts].width);
                    toFill.AddUIVertexQuad(_tempVerts);
                    // Skips the vertices of all replaced characters, and the loop's ++i completes
                    // the jump. For example, a length of 1 gives i += 3 and moves to the next quad.
                    i += 4 * imageInfo.length - 1;

                }
                else
                {

                    // Ordinary characters: at the first vertex of a quad, a drop below the tracked
                    // row starts a new line and swaps in the collected offset; every vertex is
                    // then shifted left by imgOffsetX.
                    var tempVertsIndex = i & 3;//按4取余
                    if (tempVertsIndex == 0 && verts[i].position.y < currentMaxY)
                    {
                        currentMaxY = verts[i + 3].position.y;
                        imgOffsetX = imgTotalOffsetX;
                        imgTotalOffsetX = 0;
                    }

                    _tempVerts[tempVertsIndex] = verts[i];//当前有多少图片,就有多少个4
                    _tempVerts[tempVertsIndex].position -= new Vector3(imgOffsetX, 0, 0);
                    _tempVerts[tempVertsIndex].position *= unitsPerPixel;
                    if (tempVertsIndex == 3)
                    {
                        toFill.AddUIVertexQuad(_tempVerts);
                    }
                }
            }
        }
        m_DisableFontTextureRebuiltCallback = false;
        //获取包围框
        UIVertex vert = new UIVertex();
        foreach (var hrefInfo in _hrefInfos)
        {
            // Boxes are rebuilt on every fill; a link whose first vertex is beyond the mesh gets
            // no box.
            hrefInfo.boxes.Clear();
            if (hrefInfo.startIndex >= toFill.currentVertCount)
            {
                continue;
            }
            //将超链接里的文本顶点索引坐标加入到包围框
            toFill.PopulateUIVertex(ref vert, hrefInfo.startIndex);
            var pos = vert.position;
            var bounds = new Bounds(pos, Vector3.zero);//创建一个包围盒
            // Gathers vertices from startIndex up to but not including endIndex. A vertex left of
            // the current box's minimum x counts as a line wrap, which closes that box and starts
            // a new one, so a link spanning two lines gets two rects.
            for (int i = hrefInfo.startIndex, m = hrefInfo.endIndex; i < m; i++)
            {
                if (i >= toFill.currentVertCount)//索引的最大值
                {
                    break;
                }

                toFill.PopulateUIVertex(ref vert, i);
                pos = vert.position;
                if (pos.x < bounds.min.x) // 换行重新添加包围框
                {
                    hrefInfo.boxes.Add(new Rect(bounds.min, bounds.size));
                    bounds = new Bounds(pos, Vector3.zero);
                }
                else
                {
                    bounds.Encapsulate(pos); // 扩展包围框
                }
            }
            hrefInfo.boxes.Add(new Rect(bounds.min, bounds.size));
        }
    }

    /// <summary>
    /// 超链接信息类
    /// </summary>
    private class HrefInfo
    {
        /// <summary>
        /// Vertex indices into the filled mesh, derived from character positions in GetOutputText.
        /// </summary>
        public int startIndex;
        public int endIndex;
        public string name;
        /// <summary>
        /// Local-space rects, one per line the link occupies, read by OnPointerClick.
        /// </summary>
        public readonly List<Rect> boxes = new List<Rect>();
    }

    /// <summary>
    /// Serializable subclass so the string event can be stored on the component.
    /// </summary>
    [System.Serializable]
    public class HrefClickEvent : UnityEvent<string> { }
}
