/*
 * Messenger message that carries a document path to open.
 */
using MvvmCross.Plugins.Messenger;

namespace ZalbeRia.TechMobile.Core.Messages
{
	public class OpenDocumentMessage : MvxMessage
	{
		public OpenDocumentMessage(string path) : base(new object()) => Path = path;

		public string Path { get; set; }
	}
}
