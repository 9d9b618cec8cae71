/*
 * Adds no behaviour of its own to MainButtonSwitchAlpha.
 */
using UnityEngine;

public class GameCenterButton : MainButtonSwitchAlpha 
{
}
