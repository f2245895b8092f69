using UnityEngine;

/// <summary>
/// One cell of a piece. Tells its piece when it is over a free board cell, and fills or frees that
/// cell when the piece is placed or taken back.
/// </summary>
public class cube : MonoBehaviour
{
    GameObject slot;

    void Start()
    {
        SendMessageUpwards("addnum", 1);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "slot")
        {
            slot = other.gameObject;
            SendMessageUpwards("addpuzzle");
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject == slot)
        {
            slot = null;
            SendMessageUpwards("minpuzzle");
        }
    }

    /// <summary>
    /// Fills the remembered cell with this cube's colour, or frees it when it is filled.
    /// </summary>
    void Count()
    {
        if (slot == null)
        {
            return;
        }
        if (slot.tag == "fill")
        {
            slot.tag = "slot";
            slot.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            slot.tag = "fill";
            slot.GetComponent<SpriteRenderer>().color = GetComponent<SpriteRenderer>().color;
        }
    }

    void AlphaT()
    {
        SetAlpha(0.5f);
    }

    void AlphaO()
    {
        SetAlpha(1f);
    }

    void SetAlpha(float alpha)
    {
        Color color = GetComponent<SpriteRenderer>().color;
        color.a = alpha;
        GetComponent<SpriteRenderer>().color = color;
    }
}
