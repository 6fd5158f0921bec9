/*
 * Plain holder of an attachment's name and its raw bytes, without change notification.
 */
using System;
using JetBrains.Annotations;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.ViewModels
{
    public class AttachmentViewModel : ViewModel
    {
        public string Name { get; set; }
        public Byte[] Buffer { get; set; }
    }
}
