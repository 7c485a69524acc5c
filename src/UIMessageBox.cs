/*
 * Backs a single message box instance that the manager fills through one of two SetParams
 * overloads. Each button handler invokes the stored callback with its button id, then asks
 * UIMessageBoxManager to close and destroy this box. The plain overload feeds OnClickOK through
 * OnClickNo and the three option and close handlers. The input overload feeds only OnInputOK and
 * OnInputCancel.
 */
using UnityEngine;

public class UIMessageBox : MonoBehaviour
{
    public delegate void OnClickCallback(ID_BUTTON buttonID);

    public UILabel _caption;
    public UILabel _text;

    public UIInput _input;

    private OnClickCallback _buttonClicked = null;

    public delegate void OnInputCallback(ID_BUTTON buttonID, string inputText);

    private OnInputCallback _inputClicked = null;

    /// <summary>
    /// Caps the number of characters the input field accepts.
    /// </summary>
    private const int MAX_NAME_LENGTH = 12;

    public void SetParams(string text, string caption, OnClickCallback callback, bool beCenter = true)
    {
        // The caption object is hidden when no caption is given.
        _caption.gameObject.SetActive(!string.IsNullOrEmpty(caption));
        _caption.text = caption;
        _text.text = text;
        if (beCenter)
        {
            _text.pivot = UIWidget.Pivot.Center;
        }
        else
        {
            _text.pivot = UIWidget.Pivot.Left;
        }
        _buttonClicked = callback;
    }

    public void SetParams(string text, string caption, OnInputCallback callback)
    {
        _caption.text = caption;
        _text.text = text;
        // The field starts with a localized prompt instead of being empty, so submitting it
        // untouched returns that prompt.
        _input.value = Localization.instance.Get("IDS_INPUT_HERE");
        _input.characterLimit = MAX_NAME_LENGTH;
        _inputClicked = callback;
    }

    /// <summary>
    /// Removes this box from the manager's list and destroys it. Every handler calls this after its
    /// callback, so the callback still sees the box alive.
    /// </summary>
    void Clean()
    {
        UIMessageBoxManager.Instance.CloseMessageBox(gameObject);
    }

    public void OnClickOK()
    {
        if (_buttonClicked != null)
        {
            _buttonClicked(ID_BUTTON.ID_OK);
        }

        Clean();
    }

    public void OnClickCancel()
    {
        if (_buttonClicked != null)
        {
            _buttonClicked(ID_BUTTON.ID_CANCEL);
        }

        Clean();
    }

    public void OnClickYes()
    {
        if (_buttonClicked != null)
        {
            _buttonClicked(ID_BUTTON.ID_YES);
        }

        Clean();
    }

    public void OnClickNo()
    {
        if (_buttonClicked != null)
        {
            _buttonClicked(ID_BUTTON.ID_NO);
        }

        Clean();
    }

    public void OnInputOK()
    {
        if (_inputClicked != null)
        {
            _inputClicked(ID_BUTTON.ID_OK, _input.value);
        }

        Clean();
    }

    public void OnInputCancel()
    {
        if (_inputClicked != null)
        {
            // Cancel also passes along the current input text.
            _inputClicked(ID_BUTTON.ID_CANCEL, _input.value);
        }

        Clean();
    }


    public void OnInputOption1()
    {
        if (_buttonClicked != null)
        {
            _buttonClicked(ID_BUTTON.ID_OPTION1);
        }

        Clean();
    }

    public void OnInputOption2()
    {
        if (_buttonClicked != null)
        {
            _buttonClicked(ID_BUTTON.ID_OPTION2);
        }

        Clean();
    }

    public void OnInputClose()
    {
        if (_buttonClicked != null)
        {
            _buttonClicked(ID_BUTTON.ID_CLOSE);
        }

        Clean();
    }

    /// <summary>
    /// Closes the box without invoking any callback.
    /// </summary>
    public void OnTextAlpha0()
    {
        Clean();
    }
}
