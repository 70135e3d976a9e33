using UnityEngine;

public class Item {
	public string name;
	public string displayName;

	public Item(string name) {
		this.name = name;
		displayName = name.StartsWith("char") ? name.Substring(4) : name;
		for (int i = 0; i < GameUI.MAX_CHAR_ID; i++) {
			if (displayName.Length > 0 && GameUI.getCharMapName(i) == displayName) {
				displayName = GameUI.getCharName(i);
			}
		}
	}
}
