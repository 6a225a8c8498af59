/*
 * Holds a weapon name with one average score; AddScore replaces the stored score instead of adding
 * to it, and logs the change.
 */
namespace Landfall.Network
{
    public class WeaponSheetRating
    {
        private string m_WeaponName;
        private float m_AvgScore;

        public string WeaponName { get => m_WeaponName; }
        public float AVGScore { get => m_AvgScore; }

        public WeaponSheetRating(string weaponName)
        {
            m_WeaponName = weaponName;
        }
        
        public void AddScore(float avgScore)
        {
            m_AvgScore = avgScore;
            UnityEngine.Debug.Log("Added AVG score: " + avgScore.ToString() + " To Weapon: " + m_WeaponName);
        }
    }
}
