using UnityEngine;

public class ScreenFadeControl : MonoBehaviour
{
	public Material fadeMaterial;

	/// <summary>
	/// Draws one quad over the whole screen in the fade material's colour.
	/// </summary>
	void OnPostRender()
	{
		fadeMaterial.SetPass(0);

		GL.PushMatrix();
		// LoadOrtho maps 0..1 to the full viewport, so the unit quad below covers the screen.
		GL.LoadOrtho();
		GL.Color(fadeMaterial.color);

		// start the quad
		GL.Begin(GL.QUADS);

		GL.Vertex3(0, 0, -12);
		GL.Vertex3(0, 1, -12);
		GL.Vertex3(1, 1, -12);
		GL.Vertex3(1, 0, -12);

		// end the quad
		GL.End();

		// remember to pop the matrices!
		GL.PopMatrix();
	}
}
