/*
 * Serializable record that links an attribute name to its localization ID and a percentage-display
 * flag.
 */
using UnityEngine;
using System;

[System.Serializable]
public class UIAttributeItem
{
	public string attributeName;
	public string attributeIDS;
	public bool isPercentage;
}
