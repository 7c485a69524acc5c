/*
 * Serializable debug switches for logging at start and delaying birth.
 */
using System;

[Serializable]
public class ACDebugConfig{
	
	public bool _enableLogAtStart;
	public bool _delayBorn; //-- control by request
	
	public ACDebugConfig(){}
	
}
