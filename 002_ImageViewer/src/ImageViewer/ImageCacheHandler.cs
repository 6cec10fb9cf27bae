/*
 * Contract for a store that keeps images under a name and returns them by that name.
 */
using System.Drawing;

namespace ImageViewer
{
	public interface IImageCache
	{
		void addImage(string name, Image img);
		bool hasImage(string name);
		Image getImage(string name);
	}
}
