using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour {
	static Purchaser instance;

	void Awake() {
		instance = this;
	}

	public static Purchaser GetInstance() {
		return instance;
	}

	public void BuyProductID(string productId, bool fromStore) {
		bool paid = AppStore.Buy(productId);
		print("purchase " + productId + (paid ? " paid" : " failed"));
		UICanvases ui = GameUI.objOverlay ? GameUI.objOverlay.GetComponent<UICanvases>() : null;
		if (fromStore) {
			closeOverlay();
		} else if (ui) {
			ui.transform.Find("popupConnecting").gameObject.SetActive(false);
			ui.isBlockBtnContinueBuy = false;
		}
		if (paid) {
			grant(productId);
			GameUI.saveRecord();
		} else if (!fromStore && ui) {
			ui.btnPurchaseContinueFail();
		}
	}

	public void RestorePurchases() {
		closeOverlay();
		foreach (string productId in AppStore.Restore()) {
			if (productId == "toonshooters2upgradepack") {
				grant(productId);
				GameUI.saveRecord();
			}
		}
	}

	void grant(string productId) {
		if (productId == "toonshooters2continue") {
			GameUI.myContinue++;
		}
		if (productId == "toonshooters2upgradepack") {
			GameUI.isFullUnlock = true;
		}
	}

	void closeOverlay() {
		if (GameUI.objOverlay) {
			GameUI.removeOverlay();
		}
	}
}
