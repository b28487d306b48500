/*
 * Writes an inventory count into the UILabel on the same object, at Start and whenever
 * OnUpdateInventory is called again.
 */
using UnityEngine;

public class GetInventory : MonoBehaviour
{
    public TileId Item;

    void Start()
    {
        OnUpdateInventory();
    }

    void OnUpdateInventory( )
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null) {
            int count = 0;
            // With no inventory manager, the label keeps its current text.
            if (InventoryManager.GetInstance() != null) {
                count = InventoryManager.GetInstance().GetItemCount(Item);
                // The three token kinds are shown as one sum: 3 Token, 2 Token_Reward and 5
                // Token_Purchase show 10, whichever of the three Item is.
                if (Item == TileId.Token || Item == TileId.Token_Reward || Item == TileId.Token_Purchase) {
                    count = InventoryManager.GetInstance().GetItemCount(TileId.Token);
                    count += InventoryManager.GetInstance().GetItemCount(TileId.Token_Reward);
                    count += InventoryManager.GetInstance().GetItemCount(TileId.Token_Purchase);
                }
                label.text = count.ToString();
            } else {
                Debug.LogError("Unable to retrieve inventory");
            }
        } else {
            Debug.LogError("GetInventory must be attached to a UILabel");
        }
    }
}
