/*
 * Declares two StartCutImage overloads, taking an int or a path, each reporting a string through a
 * callback.
 */
using System;
namespace Briteren.Services
{
	public interface ICutImageHandle
    {
        void StartCutImage(Action<string> finish, int sourceType);
        void StartCutImage(Action<string> finish,string path);
    }
}
