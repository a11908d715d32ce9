using UnityEngine;
using System.Collections.Generic;

public class RailGroupManager : MonoBehaviour
{
    public SushiCatsManager _scM;
    public GameObject[] sushiPrefabs;
    public List<GameObject> appearSushiList = new List<GameObject>();
    public Transform stackParent;
    public int stackCount = 0;
    public bool gameOverFlag = false;

    public void AddSushiCount()
    {
        // Each landed sushi joins the stack, drawn from the pool that refreshAppearSushi builds.
        Instantiate(appearSushiList[Random.Range(0, appearSushiList.Count)], stackParent);
        stackCount++;
        // Every tenth sushi is worth 10 coins, as the result screen's floor(count / 10) * 10 shows.
        if (stackCount % 10 == 0)
        {
            _scM.AddCoinTen();
        }
    }

    public void FreezeSushi()
    {
        // The stacked bodies stop where they are.
        Rigidbody2D[] bodies = stackParent.GetComponentsInChildren<Rigidbody2D>();
        for (int i = 0; i < bodies.Length; i++)
        {
            bodies[i].velocity = Vector2.zero;
            bodies[i].bodyType = RigidbodyType2D.Kinematic;
        }
    }

    public void gameOver()
    {
        gameOverFlag = true;
    }

    public void RetryGame()
    {
        for (int i = stackParent.childCount - 1; i >= 0; i--)
        {
            Destroy(stackParent.GetChild(i).gameObject);
        }
        stackCount = 0;
        gameOverFlag = false;
    }
}
