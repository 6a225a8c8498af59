/*
 * Turns a purchase into bytes in two steps. The constructor reads each attachment's item index
 * from its Pickup at once, so the wrapper keeps plain numbers and no scene objects. GetData then
 * writes those numbers into a buffer sized exactly to them.
 */
using System.IO;
using UnityEngine;

namespace Landfall.Network
{
    /// <summary>
    /// A buy-menu purchase request. GetData writes the cost, the item index, the ammo item index
    /// (-1 for none), the ammo count, the attachment count and each attachment's item index.
    /// </summary>
    public class BuyGunWrapper
    {
        private readonly float m_Cost;
        private readonly int m_ItemIndex;
        private readonly int m_AmmoItemIndex;
        private readonly int m_Ammo;
        private readonly int[] m_AttachmentIndices;

        public BuyGunWrapper(float cost, int itemIndex, int ammoItemIndex, int ammo, GameObject[] attachments)
        {
            m_Cost = cost;
            m_ItemIndex = itemIndex;
            m_AmmoItemIndex = ammoItemIndex;
            m_Ammo = ammo;
            m_AttachmentIndices = new int[attachments.Length];
            for (int i = 0; i < attachments.Length; i++)
            {
                // Each attachment must carry a Pickup component.
                m_AttachmentIndices[i] = attachments[i].GetComponent<Pickup>().m_itemIndex;
            }
        }

        public byte[] GetData()
        {
            // A float and four ints, plus one int per attachment: with two attachments, 4 + 6 × 4
            // = 28 bytes. The stream wraps this fixed array and cannot grow.
            byte[] data = new byte[sizeof(float) + (4 + m_AttachmentIndices.Length) * sizeof(int)];
            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(m_Cost);
                writer.Write(m_ItemIndex);
                writer.Write(m_AmmoItemIndex);
                writer.Write(m_Ammo);
                // The count goes before the indices so a reader knows how many follow.
                writer.Write(m_AttachmentIndices.Length);
                foreach (int attachment in m_AttachmentIndices)
                {
                    writer.Write(attachment);
                }
            }
            return data;
        }
    }
}
