/*
 * Callback wrapper for Roar script run responses whose success handler does nothing with the
 * response.
 */
using UnityEngine;
using Roar;

public class ScriptCallback : CBBase<Roar.WebObjects.Scripts.RunResponse> {
	public ScriptCallback(Callback<Roar.WebObjects.Scripts.RunResponse> in_cb) : base(in_cb) { }
    public override void HandleSuccess(CallbackInfo<Roar.WebObjects.Scripts.RunResponse> info)
    {
		
    }

}
