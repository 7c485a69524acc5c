/*
 * Actor description data built on DataObject, exposing a model path and an AI path as public
 * strings.
 */
using UnityEngine;

/// <summary>  
/// 角色的基本信息，比如如何显示，播放哪些动作，有什么样的战斗参数等。  
/// </summary>
public class EWActorInfo : DataObject
{

	public string _modelPath;

	public string _aiPath;


	public override void LoadBasicData (object normalData)
	{

	}

	public override void AppendData (object normalData)
	{

	}

	public override void LoadModData ()
	{

	}
}
