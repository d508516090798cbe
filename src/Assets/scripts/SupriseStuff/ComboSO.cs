/*
 * Asset that names a combo and lists its AttackSO steps in order.
 */
using UnityEngine;
using System.Collections.Generic;


[CreateAssetMenuAttribute(menuName = "SMART/Combo")]
public class ComboSO : ScriptableObject
{
    public string comboName;
    public List<AttackSO> attacks;
}
