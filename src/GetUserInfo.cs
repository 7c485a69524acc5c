/*
 * Exposes device and app information strings from native code to Unity scripts. Each public static
 * method calls a matching native function and receives a pointer to an ANSI C string. It then
 * copies that string into a managed string with Marshal.PtrToStringAnsi. The methods share no
 * state and can be called in any order.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class GetUserInfo : MonoBehaviour 
{
    /// <summary>
    /// "__Internal" makes the runtime resolve these functions from code linked into the app binary
    /// itself rather than from a separately loaded library. Each one returns a raw pointer, so the
    /// wrappers below do the string conversion.
    /// </summary>
    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern IntPtr UNativeMacaddress();
 
    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern IntPtr UNativeGetUDID();

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern IntPtr UNativeGetOpenUDID();
    
    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern IntPtr UNativeGetSecureUDID();

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern IntPtr UNativeGetCurrentVersionString();
    
    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern IntPtr UNativeGetCurrentBuildString();

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern IntPtr UNativeGetIOSVersionString();

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern IntPtr UNativeGetCurrentPlatformName();

    public static string GetMacaddress()
    {
        // Marshal.PtrToStringAnsi returns null when given IntPtr.Zero, so any of these getters can
        // hand null to the caller if the native side returns a null pointer.
        return Marshal.PtrToStringAnsi(UNativeMacaddress());
    }

    public static string GetUDID()
    {
        IntPtr strPtr = UNativeGetUDID();
        // The characters are copied up to the first zero byte, so the managed string stays valid
        // independently of the native buffer.
        string ret = Marshal.PtrToStringAnsi(strPtr);

        return (ret);
    }
    
    public static string GetOpenUDID()
    {
        IntPtr strPtr = UNativeGetOpenUDID();
        string ret = Marshal.PtrToStringAnsi(strPtr);
        return (ret);
        
    }

    public static string GetSecureUDID()
    {
        IntPtr strPtr = UNativeGetSecureUDID();
        string ret = Marshal.PtrToStringAnsi(strPtr);
        return (ret);
    }
    
    public static string GetCurrentVersionString()
    {
        return Marshal.PtrToStringAnsi(UNativeGetCurrentVersionString());
    }
    
    public static string GetCurrentBuildString()
    {
        IntPtr strPtr = UNativeGetCurrentBuildString();
        return Marshal.PtrToStringAnsi(strPtr);
    }

    public static string GetIOSVersionString()
    {
        IntPtr strPtr = UNativeGetIOSVersionString();
        return Marshal.PtrToStringAnsi(strPtr);
    }

    public static string GetCurrentPlatformName()
    {
        IntPtr strPtr = UNativeGetCurrentPlatformName();
        return Marshal.PtrToStringAnsi(strPtr);
    }
}
