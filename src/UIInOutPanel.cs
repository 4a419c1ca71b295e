using UnityEngine;

/// <summary>
/// A panel of the app's screen stack. A panel that is shown, pushed or set active, goes over the
/// current one and becomes current; hiding it returns to the one under it. The main panel is
/// current at start.
/// </summary>
public class UIInOutPanel : MonoBehaviour
{
    public static UIInOutPanel CurrentPanel;

    public bool IsMainPanel;

    private UIInOutPanel _under;

    private void Awake()
    {
        if (IsMainPanel)
        {
            CurrentPanel = this;
        }
    }

    private void OnEnable()
    {
        if (CurrentPanel && CurrentPanel != this)
        {
            _under = CurrentPanel;
            CurrentPanel = this;
        }
    }

    private void OnDisable()
    {
        if (CurrentPanel == this && _under)
        {
            CurrentPanel = _under;
        }
        _under = null;
    }

    public void PushPanel(UIInOutPanel panel)
    {
        panel.gameObject.SetActive(true);
    }

    public void PopPanel()
    {
        if (_under)
        {
            gameObject.SetActive(false);
        }
    }
}
