using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    public static ShopManager Instance;

    public Text lolsLabel;
    public int lols { get; private set; }

    void Awake()
    {
        Instance = this;
        // New players start with 50 lols.
        lols = PlayerPrefs.GetInt("lols", 50);
        SetupLolsLabel();
    }

    // Modify lols. Negative n will subtract lols.
    // If the supplied n would result in negative lols, no modification is
    // made and false is returned.
    public bool ModLols(int n)
    {
        // Rejects changes that would go below zero, e.g. 30 with n = -40.
        if (lols + n < 0) { return false; }

        // Saved before the in-memory value changes, so the stored value matches after return.
        PlayerPrefs.SetInt("lols", lols + n);
        PlayerPrefs.Save();
        lols += n;
        SetupLolsLabel();
        return true;
    }

    private void SetupLolsLabel()
    {
        if (null == lolsLabel)
        {
            GameObject lo = GameObject.Find("LolsText");
            if (null != lo) { lolsLabel = lo.GetComponent<Text>(); }
        }
        if (null != lolsLabel)
        {
            lolsLabel.text = lols.ToString();
        }
    }

    public static void StaticModLols(int i)
    {
        // Works without the instance too; nothing is saved explicitly. The instance, where there
        // is one, takes the new count, so its next ModLols builds on it.
        PlayerPrefs.SetInt("lols", PlayerPrefs.GetInt("lols", 50) + i);
        if (Instance != null) { Instance.lols = PlayerPrefs.GetInt("lols"); Instance.SetupLolsLabel(); }
    }
}
