/*
 * Holds tutorial mark strings bound to a scene object, built from markFormat.
 */
using System.Collections.Generic;
using UnityEngine;

public class AY_TutorialMark : MonoBehaviour
{
    public const string markFormat = "MARK_{0}_{1}";
    [Tooltip("教程与物体的关系绑定，格式是：MARK_+教程名称+_子过程索引号")]
    public List<string> marks;

}
