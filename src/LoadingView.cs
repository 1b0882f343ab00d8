/*
 * Shows the loading screen's status text, progress bar and version label. It listens to
 * PokerClient.updateProgress only while enabled.
 */
using UnityEngine;

public class LoadingView : MonoBehaviour 
{
	private UILabel progressTips;
    private UILabel versionLabel;
    private UIProgressBar progressBar;

	void Awake()
    {
        InitWidget();
    }

    void InitWidget()
    {
        progressTips = UITools.GetUIComponent<UILabel>("ContentPanel/Label", gameObject);
        progressBar = UITools.GetUIComponent<UISlider>("ContentPanel/Progress", gameObject);
        versionLabel = UITools.GetUIComponent<UILabel>("ContentPanel/Version", gameObject);
        if (AppData.ChannelData != null && versionLabel != null)
        {
            // Falls back to the channel file's svn when no number has been stored yet.
            int curSvn = PersistentDataMgr.GetInt(PokerConst.SvnVersionKey, AppData.ChannelData.Svn);
            versionLabel.text =  AppConst.DebugMode ? string.Format("[FF1C51FF]V{0}_DevelopmentMode[-]",AppData.ChannelData.Version) : string.Format("[7186ACFF]V{0}_{1}_{2}[-]", AppData.ChannelData.Version, AppData.ChannelData.Branch, curSvn);
        }
    }

    void OnEnable()
    {
        PokerClient.updateProgress += UpdateInfoAndProgress;
    }

    void OnDisable()
    {
        PokerClient.updateProgress -= UpdateInfoAndProgress;
    }

    /// <summary>
    /// A negative progress, such as the -1 sent during update checks, hides the bar. When
    /// isDownload is set, the info text is replaced by the size string, followed by the speed in
    /// parentheses when a speed is given.
    /// </summary>
    void UpdateInfoAndProgress(string info, float progress ,bool isDownload = false, string sizeStr = "", string speedStr = "")
    {
        progressTips.text = info;

		if (progress >= 0)
		{
			progressBar.gameObject.SetActive(true);
	        progressBar.value = progress;
		}
		else
		{
			progressBar.gameObject.SetActive (false);
		}

        if (isDownload)
        {
            if (speedStr != string.Empty)
            {
                progressTips.text = sizeStr + "（" + speedStr + "）";
            }
            else
            {
                progressTips.text = sizeStr;
            }
        }
    }
}
