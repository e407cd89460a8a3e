/*
 * Declares a callback delegate that receives a single integer result.
 */
using UnityEngine;

using UnityEngine.UI;

public delegate void ConfirmationResultCallback(int result);
