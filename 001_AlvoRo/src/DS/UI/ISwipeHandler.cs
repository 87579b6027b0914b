/*
 * Contract for a toggleable swipe source that raises flick and flick-end events.
 */
using UnityEngine;

namespace DS.UI {
  public interface ISwipeHandler {
    bool IsEnabled { get; set; }

    event System.Action<Vector2, Vector2> OnFlick;

    event System.Action OnFlickEnded;
  }
}
