using calvadorGame;

/// <summary>
/// The channel list view. Leaving a channel comes back here.
/// </summary>
public class UI_Chat_ChannelList : ViewBasic
{
    public void toEnterChannelList()
    {
        gameObject.SetActive(true);
    }
}
