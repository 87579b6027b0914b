/*
 * Places one world-map section tile at y = Position - offset (for example, 1200 - 800 = 400). It
 * shows the "ground_" sprite for the section and a "building_" station only when StationId is
 * above 0.
 */
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class WorldMapBackground : MonoBehaviour
    {
        [SerializeField]
        Image background;
        [SerializeField]
        Image station;
        [SerializeField]
        SpriteHolder worldMapSprites;

        public void Init(WorldMapSection section, int offset)
        {
            transform.localPosition = new Vector3(0, section.Position - offset, 0);
            background.sprite = worldMapSprites.GetSprite("ground_" + section.BackroundId);
            background.SetNativeSize();

            if (section.StationId > 0)
            {
                station.gameObject.SetActive(true);
                station.sprite = worldMapSprites.GetSprite("building_" + section.StationId);
                station.SetNativeSize();
            }
            else
            {
                // Hidden explicitly so that a reused tile does not keep a previous section's
                // station.
                station.gameObject.SetActive(false);
            }
        }
    }
}
