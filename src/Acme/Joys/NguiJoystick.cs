/*
 * Forwards a Stick's axis values to two Axis setters, or clears both callbacks so nothing is
 * forwarded.
 */
using UnityEngine;

namespace Acme.Joys
{
    public class NguiJoystick : MonoBehaviour
    {
        public Stick Stick;

        public void Listen(Axis axisX, Axis axisY)
        {
            Stick.Listen(axisX.Set, axisY.Set);
        }

        public void Unlisten()
        {
            Stick.Listen(null, null);
        }
    }
}
