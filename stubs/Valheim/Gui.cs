// Stand-in for the game's inventory screens: InventoryGui (the panel), InventoryGrid (one slot
// element per inventory cell, laid out in screen pixels), InventoryElement (a slot) and HotkeyBar
// (the eight hotbar slots showing the top inventory row).
using System.Collections.Generic;
using UnityEngine;

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;
    public InventoryGrid m_playerGrid;
    private bool m_visible;

    private void Awake() => instance = this;

    private void OnDestroy() { if (instance == this) instance = null; }

    public static bool IsVisible() => instance != null && instance.m_visible;

    // Host-only: opens the panel on the local player's inventory.
    public void Show()
    {
        m_visible = true;
        Refresh();
    }

    // Host-only: closes the panel.
    public void Hide() => m_visible = false;

    private void Update() { if (m_visible) Refresh(); }

    private void Refresh()
    {
        Player player = Player.m_localPlayer;
        if (m_playerGrid != null && player != null) m_playerGrid.UpdateInventory(player.GetInventory(), player, null);
    }
}

public class InventoryElement : MonoBehaviour
{
    public Vector2i Position;
}

public class InventoryGrid : MonoBehaviour
{
    public RectTransform m_gridRoot;
    public float m_elementSpace = 70f;
    private Inventory m_inventory;
    private readonly List<InventoryElement> m_elements = new List<InventoryElement>();

    public Inventory GetInventory() => m_inventory;

    public void UpdateInventory(Inventory inventory, Player player, ItemDrop.ItemData dragItem)
    {
        m_inventory = inventory;
        if (inventory == null) return;
        if (m_gridRoot == null)
        {
            var root = new GameObject("Root", typeof(RectTransform));
            root.transform.SetParent(transform, false);
            m_gridRoot = root.GetComponent<RectTransform>();
        }
        int w = inventory.GetWidth();
        int h = inventory.GetHeight();
        if (m_elements.Count != w * h)
        {
            foreach (InventoryElement e in m_elements) if (e != null) Destroy(e.gameObject);
            m_elements.Clear();
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    var go = new GameObject("Element " + x + "," + y, typeof(RectTransform));
                    go.transform.SetParent(m_gridRoot, false);
                    InventoryElement element = go.AddComponent<InventoryElement>();
                    element.Position = new Vector2i(x, y);
                    m_elements.Add(element);
                }
            }
        }
        Vector3 origin = m_gridRoot.position;
        foreach (InventoryElement e in m_elements)
        {
            e.transform.position = origin + new Vector3(e.Position.x * m_elementSpace, -e.Position.y * m_elementSpace, 0f);
        }
    }

    public ItemDrop.ItemData GetItem(Vector2i cursorPosition)
    {
        if (m_inventory == null) return null;
        float half = m_elementSpace / 2f;
        foreach (InventoryElement e in m_elements)
        {
            if (e == null) continue;
            Vector3 p = e.transform.position;
            if (Mathf.Abs(cursorPosition.x - p.x) <= half && Mathf.Abs(cursorPosition.y - p.y) <= half)
                return m_inventory.GetItemAt(e.Position.x, e.Position.y);
        }
        return null;
    }
}

public class HotkeyBar : MonoBehaviour
{
    public float m_elementSpace = 70f;

    /// <summary>
    /// Only empty slot objects are made here and no inventory is ever read; in the game the bar
    /// fills its slots from the player's top inventory row each frame.
    /// </summary>
    private void Awake()
    {
        for (int i = 0; i < 8; i++)
        {
            var go = new GameObject("Element" + i, typeof(RectTransform));
            go.transform.SetParent(transform, false);
            go.transform.localPosition = new Vector3(i * m_elementSpace, 0f, 0f);
        }
    }
}
