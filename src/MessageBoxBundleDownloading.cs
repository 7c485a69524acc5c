/*
 * Shows the state of the background bundle download every frame by polling AssetBundlesManager for
 * the current task id and its progress. It switches between an in-progress view and a finished
 * view.
 */
using UnityEngine;

public class MessageBoxBundleDownloading : MonoBehaviour
{
    public UILabel _progressLabel;      //对应Progress Bar后边的文字
    public UIProgressBar _progressBar;  //进度条

    public UILabel _downloadInfoLabel;     //表示正在下载的资源名
    public UILabel _downloadFinishLabel;   //表示所有下载任务已完成

    void Update()
    {
        // A null or empty task id means nothing is downloading. The finished label then replaces
        // the bar, and the bar is parked at full.
        string taskId = AssetBundlesManager.Instance.CurDownloadingTaskId;
        if (string.IsNullOrEmpty(taskId))
        {
            _downloadInfoLabel.enabled = false;
            _downloadFinishLabel.enabled = true;
            _progressBar.enabled = false;
            _progressLabel.enabled = false;
            _progressBar.value = 1.0f;
        }
        else
        {
            _downloadInfoLabel.enabled = true;

            string itemName = Localization.instance.Get(AssetBundlesManager.Instance.
                                                        GetAutoDownloadInfo(taskId).descId);
            _downloadInfoLabel.text = string.Format(Localization.instance.Get("IDS_AUTO_DOWNLOADING"), itemName);
            _downloadFinishLabel.enabled = false;

            _progressBar.enabled = true;
            _progressLabel.enabled = true;
            _progressBar.value = AssetBundlesManager.Instance.GetProgressOfDownloading();
            // Hides the bar fill while progress is still effectively zero.
            _progressBar.foregroundWidget.alpha = _progressBar.value < 0.00001f ? 0.0f : 1.0f;
            // Progress is a fraction, so a value of 0.4567 is shown as "45.67%".
            _progressLabel.text = (AssetBundlesManager.Instance.GetProgressOfDownloading() * 100.0f).ToString("F2") + "%";
        }
    }
}
