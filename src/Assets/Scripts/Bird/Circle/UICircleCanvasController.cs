/*
 * An empty UICanvasController subtype for the circle screen, pushed at startup.
 */
using WELSAVAN.UI;

namespace Bird.Circle {

	public class UICircleCanvasController : UICanvasController {

	}

}
