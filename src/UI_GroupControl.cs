/*
 * Limits active children to maxChildCount, also in edit mode: the first maxChildCount children are
 * only counted, and each later child is switched on while the count is short, otherwise off.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class UI_GroupControl : MonoBehaviour
{
    [Range(0, 10)]
    public int maxChildCount = 3;


    void Update()
    {
        int totalCount = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            if (i < maxChildCount)
            {
                if (transform.GetChild(i).gameObject.activeSelf) totalCount++;
            }
            else
            {
                if (totalCount < maxChildCount)
                {
                    transform.GetChild(i).gameObject.SetActive(true);
                    totalCount++;
                }
                else transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
