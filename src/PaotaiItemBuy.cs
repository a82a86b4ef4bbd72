using UnityEngine;

/// <summary>
/// The cannon slots panel; ControlPanelScript only holds a reference to it.
/// </summary>
public class PaotaiItemBuy : MonoBehaviour {
}
