/*
 * Fills the tip panel from a TipsData and wires its two buttons to the data's confirm and cancel
 * handlers.
 */
using UnityEngine;

public class TipsView : MonoBehaviour 
{
	private UILabel tipsContent;
	private UIButton confirmBtn;
    private UIButton cancelBtn;
    private UILabel cancelBtnLabel;
    private UILabel confirmBtnLabel;
    private GameObject midGo;
    private UILabel title;
    
    void Awake()
    {
        InitWidget();
    }

    void InitWidget()
    {
        tipsContent = UITools.GetUIComponent<UILabel>("TipsLabel", gameObject);
        confirmBtn = UITools.GetUIComponent<UIButton>("Confirm", gameObject);
        cancelBtn = UITools.GetUIComponent<UIButton>("Cancel", gameObject);
        cancelBtnLabel = UITools.GetUIComponent<UILabel>("Cancel/Label", gameObject);
        confirmBtnLabel = UITools.GetUIComponent<UILabel>("Confirm/Label", gameObject);
        midGo = UITools.GetGameObject("MidPos", gameObject);
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void Init(TipsData data)
    {
        tipsContent.text = data.content;
        EventDelegate.Add(confirmBtn.onClick, data.ConfirmHandler);
        EventDelegate.Add(cancelBtn.onClick, data.CancelHandler);
        confirmBtnLabel.text = data.confirmBtnText;
        cancelBtnLabel.text = data.cancenlBtnText;

        // A prompt without a confirm action shows one button, moved to the middle position.
        // Pressing it runs the cancel action through ConfirmHandler, and the button keeps the
        // confirm text.
        if (data.confirmEvent == null)
        {
            cancelBtn.gameObject.SetActive(false);
            confirmBtn.gameObject.transform.localPosition = midGo.transform.localPosition;
        }
    }
}
