using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One seat card of PaotaiSeatBuy: the seat's icon, its name image and its description.
/// </summary>
public class PaotaiSeat : MonoBehaviour {

    public Image icon;
    public Image nameIcon;
    public Text desc;

    public void Show(CannonDatum datum, Sprite nameIcon)
    {
        icon.sprite = LevelLoader.GetCannonIcon(datum.icon);
        icon.SetNativeSize();
        this.nameIcon.sprite = nameIcon;
        desc.text = datum.desc;
    }
}
