/*
 * Shows or hides the dialog by switching its own GameObject on or off.
 */
using UnityEngine;

/// <summary>
/// 对话框基类: 打开/关闭对话框
/// </summary>
public class KDialogBase : MonoBehaviour
{
    public void OpenDialog()
    {
        gameObject.SetActive(true);
    }

    public void CloseDialog()
    {
        gameObject.SetActive(false);
    }
}
