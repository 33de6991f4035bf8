/*
 * Prints "Foot Down" with the given foot number whenever FootDown is called.
 */
using UnityEngine;
using Tac;
public class AnimationEvents : MonoBehaviour
{
    public void FootDown(int footNum)
    {
        print("Foot Down " + footNum);
       
    }
}
