using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class PopupShop : MonoBehaviour {

    public GameObject androidVersion;
    public GameObject iosVersion;

    public Button vipButton;

    // Popup Status
    public GameObject statusPopup;
    public Text statusPopupLbl;
    public GameObject statusPopupBtn;
    GooglePaymentManager gpm;
    private Button delAdsButton;
    private Text txt_price_50;
    private Text txt_price_120;
    private Text txt_price_500;
    private Text txt_price_1000;
    private Text txt_price_del_ads;
    private Text txt_price_vip;

    private bool DEBUG = false;

    string price = string.Empty;
    void Start() {
        gpm = GooglePaymentManager.instance;
        // Destroy ios gameobj
        #if UNITY_ANDROID
            DestroyImmediate(iosVersion);
            txt_price_vip = GameObject.Find("Text_vip_lols").GetComponent<Text>();
            txt_price_del_ads = GameObject.Find("Text_del_lols").GetComponent<Text>();
            txt_price_50 = GameObject.Find("Text_50_lols").GetComponent<Text>();
            txt_price_120 = GameObject.Find("Text_120_lols").GetComponent<Text>();
            txt_price_500 = GameObject.Find("Text_500_lols").GetComponent<Text>();
            txt_price_1000 = GameObject.Find("Text_1000_lols").GetComponent<Text>();


            delAdsButton = GameObject.Find("DeleteAllAds_Btn").GetComponent<Button>();
        
        #elif UNITY_IOS
            DestroyImmediate(androidVersion);
        #endif

        CheckButtons();
    }

    public void BuyItem(int itm) {
        Debug.Log("Try to purchase: " + itm);
        Control.PlayClick();
        if (DEBUG) {
            switch (itm) {
                case 0:
                    PlayerPrefs.SetInt(GooglePaymentManager.VIP_VERSION, 1);
                    GooglePaymentManager.AddLols(5000);
                    break;
                case 1:
                    GooglePaymentManager.AddLols(500);
                    break;
                case 2:
                    GooglePaymentManager.AddLols(200);
                    break;
                case 3:
                    PlayerPrefs.SetInt(GooglePaymentManager.DEL_ADS, 1);
                    ShowAdmob.showad = false;
                    break;
                case 4:
                    GooglePaymentManager.AddLols(1000);
                    break;
                case 5:
                    GooglePaymentManager.AddLols(5000);
                    break;
            }
            PlayerPrefs.Save();
        } else {
            #if UNITY_ANDROID
                switch(itm) {
                    case 0:
                        GooglePaymentManager.purchase(GooglePaymentManager.VIP_VERSION);
                        break;
                    case 1:
                        GooglePaymentManager.purchase(GooglePaymentManager.LOLS_120);
                        break;
                    case 2:
                        GooglePaymentManager.purchase(GooglePaymentManager.LOLS_50);
                        break;
                    case 3:
                        GooglePaymentManager.purchase(GooglePaymentManager.DEL_ADS);
                        break;
                    case 4:
                        GooglePaymentManager.purchase(GooglePaymentManager.LOLS_500);
                        break;
                    case 5:
                        break;
                }
            #elif UNITY_IOS
                switch(itm) {
                    case 0:
                        break;

                }
            #endif
        }
    }

    void Update() {
        price = gpm.GetItemPrice(GooglePaymentManager.VIP_VERSION, "$4.99");
        txt_price_vip.text = price;
        price = gpm.GetItemPrice(GooglePaymentManager.LOLS_50, "$0.99");
        txt_price_50.text = price;
        price = gpm.GetItemPrice(GooglePaymentManager.LOLS_120, "$1.99");
        txt_price_120.text = price;
        price = gpm.GetItemPrice(GooglePaymentManager.LOLS_500, "$2.99");
        txt_price_500.text = price;
        price = gpm.GetItemPrice(GooglePaymentManager.DEL_ADS, "$3.99");
        txt_price_del_ads.text = price;
    }

    public void ShowStatusPopup(string statusText, bool showClose) {
        statusPopup.SetActive(true);
        statusPopupBtn.SetActive(showClose);
        statusPopupLbl.text = statusText;
        CheckButtons();
    }

    public void CloseStatusPopup() {
        statusPopup.SetActive(false);
    }
    // Just for ios
    public void RestorePurchases() {

    }

    private void CheckButtons() {
        if (null != vipButton) {
            vipButton.interactable = PlayerPrefs.GetInt(GooglePaymentManager.VIP_VERSION) > 0 ? false : true;
        }
        delAdsButton.interactable = PlayerPrefs.GetInt(GooglePaymentManager.DEL_ADS) > 0 ? false : true;     
    }
}
