/*
 * Creates a new object named Fader with a Fader component and sets its scene, color, damp and
 * start flag in one call.
 */
using UnityEngine;

public static class  Initiate
{
	public static void Fade(string scene,Color col , float damp)
	{
		GameObject init = new GameObject();
		init.name="Fader";
		init.AddComponent<Fader>();
		Fader fader=init.GetComponent<Fader>();
		fader.fadeDamp=damp;
		fader.fadeScene=scene;
		fader.fadeColor=col;
		fader.start=true;
		
	}
	
	
}
