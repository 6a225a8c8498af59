/*
 * Converts between surface tag strings, integer material codes and terrain layer names, so
 * footstep code can get one material code from either a collider tag or a terrain layer.
 * TagNameToTagInt and TagIntToTagName share the codes 0 to 13, each with one canonical name.
 * TagNameToTagInt also accepts four alias tags that fold onto existing codes, so a
 * name-to-int-to-name round trip returns the canonical name, not the alias.
 * TerrainLayerNameToTagInt covers only four of the codes.
 */
using UnityEngine;


namespace Sonigon
{
    public static class SonigonStaticTagConversion
    {
        // Returns the int of the material tag.
        public static int TagNameToTagInt(string tag)
        {
            // Any tag not listed below, including null or an empty string, leaves this at 0, so an
            // unknown surface reads the same as "Vegetation_Grass".
            int tagInt = 0;

            // Comparisons are exact and case sensitive: "stone" does not match "Stone" and falls
            // back to 0.
            if (tag == "Vegetation_Grass")
            {
                tagInt = 0;
            }
            else if (tag == "Vegetation_Plant")
            {
                tagInt = 1;
            }
            else if (tag == "Vegetation_Leafy")
            {
                tagInt = 2;
            }
            else if (tag == "Stone")
            {
                tagInt = 3;
            }
            else if (tag == "Water")
            {
                tagInt = 4;
            }
            else if (tag == "Snow")
            {
                tagInt = 5;
            }
            else if (tag == "Sand")
            {
                tagInt = 6;
            }
            else if (tag == "Metal_Hollow")
            {
                tagInt = 7;
            }
            else if (tag == "Metal_Fence")
            {
                tagInt = 8;
            }
            else if (tag == "Metal_Thin")
            {
                tagInt = 9;
            }
            else if (tag == "Wood_Plank")
            {
                tagInt = 10;
            }
            else if (tag == "Wood_Tree")
            {
                tagInt = 11;
            }
            else if (tag == "Cloth")
            {
                tagInt = 12;
            }
            else if (tag == "Meat")
            {
                tagInt = 13;
            }
            else if (tag == "Ground")
            {
                // The four aliases below reuse existing codes: "Asphalt" gives 3, and
                // TagIntToTagName turns 3 back into "Stone", not "Asphalt".
                tagInt = 0;
            }
            else if (tag == "Wood")
            {
                tagInt = 11;
            }
            else if (tag == "Metal")
            {
                tagInt = 7;
            }
            else if (tag == "Asphalt")
            {
                tagInt = 3;
            }

            return tagInt;
        }



        /// <summary>
        /// Inverse of TagNameToTagInt for codes 0 to 13, giving only the canonical names.
        /// </summary>
        public static string TagIntToTagName(int tag)
        {
            if (tag == 0)
            {
                return "Vegetation_Grass";
            }
            else if (tag == 1)
            {
                return "Vegetation_Plant";
            }
            else if (tag == 2)
            {
                return "Vegetation_Leafy";
            }
            else if (tag == 3)
            {
                return "Stone";
            }
            else if (tag == 4)
            {
                return "Water";
            }
            else if (tag == 5)
            {
                return "Snow";
            }
            else if (tag == 6)
            {
                return "Sand";
            }
            else if (tag == 7)
            {
                return "Metal_Hollow";
            }
            else if (tag == 8)
            {
                return "Metal_Fence";
            }
            else if (tag == 9)
            {
                return "Metal_Thin";
            }
            else if (tag == 10)
            {
                return "Wood_Plank";
            }
            else if (tag == 11)
            {
                return "Wood_Tree";
            }
            else if (tag == 12)
            {
                return "Cloth";
            }
            else if (tag == 13)
            {
                return "Meat";
            }

            // A code outside 0 to 13, negative or too large, returns this marker string instead of
            // throwing, so callers must compare against it to detect a bad code.
            return "Out of bounds";
        }

        /// <summary>
        /// Case-insensitive substring tests run in the order grass, sand, snow, stone, and the
        /// first hit wins: "SandStone" gives 6, not 3. The name must not be null, because ToLower
        /// is called on it.
        /// </summary>
        public static int TerrainLayerNameToTagInt(string name)
        {
            // This links to different terrain layers.
            // This only affects footsteps.
            if (name.ToLower().Contains("grass"))
            {
                // "Vegetation_Grass"
                return 0;
            }

            if (name.ToLower().Contains("sand"))
            {
                // "Sand"
                return 6;
            }

            if (name.ToLower().Contains("snow"))
            {
                // "Snow"
                return 5;
            }

            if (name.ToLower().Contains("stone"))
            {
                // "Stone"
                return 3;
            }

            // Grass is the default fallback.
            return 0;
        }
    }
}
