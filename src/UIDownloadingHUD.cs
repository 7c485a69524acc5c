/*
 * Shows progress for a named auto-download task. StartProgressUI activates the HUD with a
 * localized message, and Update polls AssetBundlesManager every frame to move the percentage label
 * and bar. When the task is done, it runs the stored callback once and hides itself.
 */
using UnityEngine;

public class UIDownloadingHUD : MonoBehaviour
{
    UILabel msgLabel;
    UILabel progressLabel;
    UIProgressBar progressbar;

    string downloadTaskName;
    System.Action finishedCallback;

    void Awake()
    {
        Transform trans = transform;
        msgLabel = trans.FindChild("msg").GetComponent<UILabel>();
        progressLabel = trans.FindChild("progress/Label").GetComponent<UILabel>();
        progressbar = trans.FindChild("progress").GetComponent<UIProgressBar>();

        downloadTaskName = null;
    }

    public void StartProgressUI(string taskName, System.Action finishedCallback)
    {
        if (string.IsNullOrEmpty(taskName))
        {
            return;
        }

        gameObject.SetActive(true);
        this.finishedCallback = finishedCallback;

        downloadTaskName = taskName;

        AssetBundlesManager.AutoDownloadInfo info = AssetBundlesManager.Instance.GetAutoDownloadInfo(taskName);
        if (info != null)
        {
            string originalMsg = Localization.instance.Get("IDS_AUTO_DOWNLOADING");
            string msg = string.Format(originalMsg, Localization.instance.Get(info.descId));
            msgLabel.text = msg;
        }
        else
        {
            // A task with no download info still shows progress, just with an empty message.
            msgLabel.text = string.Empty;
        }
    }

    void Update()
    {
        if (!string.IsNullOrEmpty(downloadTaskName))
        {
            float progress = AssetBundlesManager.Instance.GetAutoDownloadProgress(downloadTaskName);
            // Progress of 0.999 truncates to "99%", so "100%" shows only at exactly 1.
            progressLabel.text = string.Format("{0}%", (int)(progress * 100));
            progressbar.value = progress;
            // The bar's fill is made invisible while progress is effectively zero.
            progressbar.foregroundWidget.alpha = (progress < 0.00001f) ? 0f : 1f;

            if (AssetBundlesManager.Instance.IsAutoDownloadTaskDone(downloadTaskName))
            {
                // With no callback, the HUD stays active and keeps polling after the task
                // finishes.
                if (finishedCallback != null)
                {
                    finishedCallback.Invoke();
                    finishedCallback = null;

                    gameObject.SetActive(false);
                }
            }
        }
    }
}
