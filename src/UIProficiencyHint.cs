/*
 * Marker type that UIHintDisplay checks to fade in its proficiency container.
 */
using OsirisNewDawn.Core;
using UnityEngine;

public class UIProficiencyHint : UIHint
{
}
