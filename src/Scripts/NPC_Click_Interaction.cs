using UnityEngine;

public class NPC_Click_Interaction : MonoBehaviour
{
    [SerializeField] GameObject outlineSprite;
    Collider2D characterCollider;

    // Start is called before the first frame update
    void Start()
    {
        characterCollider = GetComponent<Collider2D>();
    }

    // Update is called once per frame
    void Update()
    {
        //Check if mouse position is above this object and show the outline.
        if (Physics2D.Raycast(Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10)),
            Vector2.zero).collider == characterCollider)
        {
            outlineSprite.SetActive(true);
        }
        else
        {
            outlineSprite.SetActive(false);
        }

    }
}
