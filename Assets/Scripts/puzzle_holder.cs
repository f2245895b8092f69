/*
 * Drag-and-drop for a piece: a press over it sets b to 1, Update then keeps it under the pointer
 * at full scale, and a release either places it or returns it home at half scale. count and
 * puzzle_num change only in the message methods, none of which is called in this class.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class puzzle_holder : MonoBehaviour
{
    public int b;
    int count;
    Vector3 pos;
    Color color;
    int puzzle_num;
    /// <summary>
    /// Static, so every holder writes the same flag; the latest addpuzzle or minpuzzle call decides
    /// its value.
    /// </summary>
    public static bool fill;

    void Awake()
    {
        // Global setting that turns off multi-touch for the whole app, not just this piece.
        Input.multiTouchEnabled = false;
    }

    void Start()
    {
        b = 0;
        count = 0;

        pos = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);

    }

    void addnum(int a)
    {
        puzzle_num = puzzle_num + 1;
    }

    void OnMouseOver()
    {
        if (Input.GetButtonDown("Fire1") && !stagehint.pressed)
        {
            b = 1;
            Object.FindObjectOfType<audio>().play("pick");
        }
    }

    //透明処理
    void tip()
    {
        transform.localScale = new Vector3(1f, 1f, 1f);
        BroadcastMessage("AlphaT");
    }

    void undo()
    {
        BroadcastMessage("Count");
        GameObject.Find("counter").SendMessageUpwards("check");
        transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        transform.position = new Vector3(pos.x, pos.y, pos.z);
        BroadcastMessage("AlphaO");
        count = 0;
        b = 0;
        stage.udo = false;
    }

    void addpuzzle()
    {
        count = count + 1;
        if (count == puzzle_num)
        {
            fill = true;
        }
        else fill = false;
    }

    void minpuzzle()
    {
        count = 0;
        if (count == puzzle_num)
        {
            fill = true;
        }
        else fill = false;
    }

    void setactive()
    {
        BroadcastMessage("Count");
        this.gameObject.SetActive(false);
        GameObject.Find("counter").SendMessageUpwards("check");
    }

    void Update()
    {
        if (b == 1)
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
            // z 7.9 is the distance in front of the camera at which the piece follows the pointer.
            transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 7.9f));
            BroadcastMessage("AlphaT");
        }

        // This test ignores b, so any holder whose count equals puzzle_num reacts to a release;
        // setactive below sends check a second time.
        if (Input.GetButtonUp("Fire1") && count == puzzle_num && !stagehint.pressed)
        {
            GameObject.Find("counter").SendMessageUpwards("check");
            stage.puzzlesHolder.Add(this.gameObject);
            setactive();
            // The last character's code minus 48 ('0') gives its digit: a name ending in "3" marks
            // stagehint.puzzles[2]. Only a final digit from 1 to 9 gives a non-negative index.
            int arrayIndex = this.gameObject.name[this.gameObject.name.Length - 1];
            arrayIndex = arrayIndex - 48;
            stagehint.puzzles[arrayIndex - 1] = true;
            Object.FindObjectOfType<audio>().play("place");
        }
        else if (Input.GetButtonUp("Fire1") && b == 1 && !stagehint.pressed)
        {
            b = 0;
            transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            transform.position = new Vector3(pos.x, pos.y, pos.z);
            BroadcastMessage("AlphaO");
            if (count >= 1)
            {
                Object.FindObjectOfType<audio>().play("error");
            }
            else
            {
                Object.FindObjectOfType<audio>().play("back");
            }
        }
    }
}
