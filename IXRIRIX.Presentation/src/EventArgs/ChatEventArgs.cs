/*
 * Event payload that carries the ChatViewModel an event refers to; the reference is set once in
 * the constructor and is read-only after that.
 */
using System;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.EventArgs
{
    public class ChatEventArgs : System.EventArgs
    {

        public ChatViewModel ChatViewModel { get; }

        public ChatEventArgs(ChatViewModel chatViewModel)
        {
            ChatViewModel = chatViewModel;
        }
    }
}
