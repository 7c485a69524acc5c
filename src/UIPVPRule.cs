/*
 * Builds the PVP rules page once from localization keys. Each RuleParagraph clones
 * paragraphTemplate into the outer table, sets its title, and clones the nested content template
 * once per entry. Later opens only reset the scroll position.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class RuleParagraph {
	public String titleIds;
	public String[] contentsIds;
}

public class UIPVPRule : UINodeDelegate {
	
	public RuleParagraph[] paragraphs;
	public UIScrollView scrollView;
	public UITable table;
	public GameObject paragraphTemplate;
	bool inited;
	
	public override void OnOpenNode() {
		if (!inited) {
			StartCoroutine(InitContent());
		} else {
			scrollView.ResetPosition();
		}
	}
	
	IEnumerator InitContent() {
		
		// Set before any yield, so opening again while content is being built does not start a
		// second build.
		inited = true;
		foreach (var p in paragraphs) {
			var paraObj = NGUITools.AddChild(table.gameObject, paragraphTemplate);
			var titleLabel = paraObj.transform.FindChild("TitleLabel").GetComponent<UILabel>();
			titleLabel.text = Localization.instance.Get(p.titleIds);
			var contentTable = paraObj.transform.FindChild("Table").GetComponent<UITable>();
			var contentTemplate = paraObj.transform.FindChild("Table/Content").gameObject;
			
			foreach (var contentIds in p.contentsIds) {
				var content = NGUITools.AddChild(contentTable.gameObject, contentTemplate);
				content.transform.FindChild("ContentLabel").GetComponent<UILabel>().text = Localization.instance.Get(contentIds);
			}
			// Each template is hidden after its clones are made so that it stays out of the table
			// layout; the clones were copied while it was active, so they remain visible.
			contentTemplate.SetActive(false);
			contentTable.Reposition();
		}
		paragraphTemplate.SetActive(false);
		yield return new WaitForEndOfFrame();	// contentTable.Reposition() doesn't have effect.
		table.Reposition();
		scrollView.ResetPosition();
	}
	
	void Message_CloseButton() {
		UIManager.Instance.CloseTopNode(name);
	}
}
