using Host;
using UnityEngine;
using Xunit;

// The host's typed input (host/Input.cs): a tap reaches a button as NGUI's UICamera sends it; a type
// fills an edit box and submits it, as the return key does.
public class TypedInputTests
{
	[Fact]
	public void ATapClicksAButtonAndATypeSubmitsAnInput()
	{
		EngineHost.Reset();
		GameObject root = new GameObject("UI Root");
		UIButton button = new GameObject("OK").AddComponent<UIButton>();
		button.transform.parent = root.transform;
		UIInput input = new GameObject("Name").AddComponent<UIInput>();
		input.transform.parent = root.transform;
		int clicks = 0;
		string submitted = null;
		button.onClick.Add(new EventDelegate(() => clicks++));
		input.onSubmit.Add(new EventDelegate(() => submitted = UIInput.current.value));

		TypedInput typed = new TypedInput(0.033f);
		typed.Run("tap UI Root/OK");
		typed.Run("type Name Ann Lee");
		typed.Run("tap UI Root/Nowhere");
		Assert.Equal(1, clicks);
		Assert.Equal("Ann Lee", submitted);
	}
}
