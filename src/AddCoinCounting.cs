using UnityEngine;
using UnityEngine.UI;
using System;

public class AddCoinCounting : MonoBehaviour
{
    public int AddUnit;
    public int AddNumber;

    Text coinText;
    int startNumber;
    int added = 0;

    void Start()
    {
        coinText = GetComponent<Text>();
        startNumber = Convert.ToInt32(coinText.text);
    }

    // Counts the text up by AddUnit a frame until AddNumber is added, then removes itself.
    void Update()
    {
        added = Math.Min(added + AddUnit, AddNumber);
        coinText.text = (startNumber + added).ToString();
        if (added == AddNumber)
        {
            Destroy(this);
        }
    }
}
