/*
 * Reports the first touch's pressure as a fraction of the device maximum, and zero when pressure
 * is unsupported or nothing touches the screen.
 */
using UnityEngine;

namespace AlvoRo {
    public class InputExtra {
        public static bool IsPressureSupported => Input.touchPressureSupported;

        public static float PressureCoef {
            get {
                float pressure = 0f;
                if (IsPressureSupported) {
                    if (Input.touchCount > 0) {
                        Touch touch = Input.GetTouch(0);
                        // Scaling by the device's own maximum makes 1 mean full pressure on any
                        // hardware.
                        pressure = touch.pressure / touch.maximumPossiblePressure;
                    } else {
                        pressure = 0f;
                    }
                }

                return pressure;
            }
        }
    }
}
