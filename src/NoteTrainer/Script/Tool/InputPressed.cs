/*
 * Turns holding key 1 or 2 into repeated presses for speed changes. The first press registers at
 * once, then repeats start after 0.4 s held and come every 0.05 s.
 */
using UnityEngine;

public static class InputPressed
{
    private const float REPEAT_DELAY = 0.4f;
    private const float REPEAT_TERM = 0.05f;

    private static float pressedTime = 0;

    // 1, 2 키를 누르고 있으면 키 반복
    public static KeyCode UpdateSpeed()
    {
        // If both keys are held, key 1 wins.
        KeyCode key = Input.GetKey(KeyCode.Alpha1) ? KeyCode.Alpha1 : Input.GetKey(KeyCode.Alpha2) ? KeyCode.Alpha2 : KeyCode.None;
        // Nothing held, or a fresh press, resets the timer. A fresh press is returned at once.
        if (key == KeyCode.None || Input.GetKeyDown(key))
        {
            pressedTime = 0;
            return key;
        }

        pressedTime += Time.deltaTime;
        if (pressedTime >= REPEAT_DELAY)
        {
            // Subtracting one repeat term leaves 0.35 s, so the next repeat fires after 0.05 s
            // more. At most one repeat happens per frame.
            pressedTime -= REPEAT_TERM;
            return key;
        }
        return KeyCode.None;
    }
}
