// Stand-in for NGUI's UISlider (small working replacement): a progress bar with a thumb.
using UnityEngine;

public class UISlider : UIProgressBar
{
}
