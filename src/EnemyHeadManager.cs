using UnityEngine;

/// <summary>
/// Attached to an enemy,
/// switches to the correct head, depending on the current player progress.
/// Iterates between various heads, which all need to be childs 
/// and be named like that: "head1", "head2"
/// </summary>
public class EnemyHeadManager : MonoBehaviour
{
    public int headCount = 1;

	void OnEnable () 
    {
        int enemiesKilled = GameSceneController.Instance.enemiesKilled;
        
        int activeHead = (int)Mathf.Ceil(Mathf.Min( UnityEngine.Random.value,((float)enemiesKilled / 90)) * headCount);

        if (activeHead < 1)
            activeHead = 1;
        else if (activeHead > headCount)
            activeHead = headCount;

        for (int i = 1; i <= headCount; i++)
        {
            //only activate random one
            Transform head = transform.Find("head" + i);
            if (head)
            {
                if (i != activeHead)
                {
                    head.renderer.enabled = false;
                }
                else
                {
                    head.renderer.enabled = true;
                }
            }
            else
            {
                Debug.LogWarning("Head mesh head" + i + " missing on " + this.gameObject + ". HeadCount wrong?");
            }

        }
	}
}
