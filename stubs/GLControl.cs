// Stand-in for OpenTK's GLControl: OpenTK 2.0.0 holds none and the OpenTK.GLControl package is not served.
// A plain UserControl; it makes no OpenGL context, and the tab calls only Control members on it.
namespace OpenTK
{
	public class GLControl : System.Windows.Forms.UserControl
	{
	}
}
