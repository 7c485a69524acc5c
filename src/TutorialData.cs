/*
 * Serializable record for one tutorial: name, enable flag, type, index, sub-step, story id, and
 * next and prerequisite tutorial names.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialData
{
    public string _name;

    public bool _isEnable;

    public TutorialTypes _type;

    public int _index;

    public bool _needCheckTownUI;

    public int SubStep { get; set; }

    public string _nextTutorialName;

    public string _storyId;


    public string _preconditionTutorialName;
}
