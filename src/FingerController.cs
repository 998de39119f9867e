/*
 * Drives an on-screen pointer object from the left mouse button and turns its trigger contacts
 * with gems into GridManager actions. While the button is held, the object follows the mouse in
 * world space; on release, it is parked off-screen. When it overlaps a gem under GemsParent, the
 * GridManager flags pick one action: single hammer, multiple hammer, wild card, or a plain ray
 * cast. In every branch, the touched gem's name is stored in lastClickedObect.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class FingerController : MonoBehaviour
{

    /// <summary>
    /// True from button press to release; while true, Update moves the object to the mouse.
    /// </summary>
    bool down;
    // Use this for initialization
    void Start()
    {
        // Parked outside the play area, so the trigger touches nothing until the button is
        // pressed.
        transform.position = new Vector3(-50, -50, 0);
        down = false;

    }

    // Update is called once per frame
    void Update()
    {
        // Release is checked before press, so if both happen in one frame, down ends up true.
        if (Input.GetMouseButtonUp(0))
        {
            this.transform.position = new Vector3(-50, -50, 0);
            down = false;
        }
        if (Input.GetMouseButtonDown(0))
        {
            down = true;
        }
        if (down == true)
        {
            Vector3 MousePos = Input.mousePosition;
            // ScreenToWorldPoint uses z as the distance from the camera, placing the pointer 45
            // units in front of it.
            MousePos.z = 45;
            MousePos = Camera.main.ScreenToWorldPoint(MousePos);
            // Lerp clamps t to 1, and 5000 * deltaTime passes 1 for any frame longer than 0.2 ms
            // (0.016 s gives 80). The object therefore jumps straight to the mouse.
            transform.position = Vector3.Lerp(this.transform.position, MousePos, 5000 * Time.deltaTime);
        }

    }

    private void OnTriggerEnter2D(Collider2D col)
    {

        // Only direct children of GemsParent react, and gems tagged TopGem are ignored.
        if (col.transform.parent.name == "GemsParent" && col.tag != "TopGem")
        {
            if (GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().isSingleHammerActive)
            {
                GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().SingleHammer();
                GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().lastClickedObect = col.name;
                GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().BreakSingleHammerTile();
            }
            else if (GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().isMultipleHammerActive)
            {
                GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().MultipleHammer();
                GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().lastClickedObect = col.name;
                GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().BreakMultipleHammerTile();
            }
            else if (GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().wildCardStatus == 1)
            {
                GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().lastClickedObect = col.name;
                GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().WildCardTile();
            }
            else
            {
                // Here lastClickedObect is set after CastRay runs, whereas the hammer and wild
                // card branches set it before their break call.
                GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().CastRay(col.gameObject, false);
                GameObject.Find("_GRID_MANAGER_").GetComponent<GridManager>().lastClickedObect = col.name;
            }
        }

    }
}
