/*
 * Plain data holder for a prop: its name, owning behaviour, use condition, placement type and
 * usage kind.
 */
using System.Collections.Generic;


public class Prop {
    public PropBehaviour owner;

    public string name;
    public PropUseCondition useCondition;
    public PropPutPositionType positionType;//道具的放置位置类型
    public UsageType usage;

    public Prop() {
    }

    public void OnUse(List<ToBeWipedBtnBehaviour> targets) {
    }
}
