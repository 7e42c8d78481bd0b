// Stand-in for the Roar SDK's callback types (Roar.CallbackInfo, Roar.Callback, ZWebAPI.Callback, CBBase),
// written for this project from the game's callers: a call's answer arrives as a CallbackInfo {data, code, msg}
// (code 200 = OK), delivered on the game loop thread. CBBase runs its HandleSuccess hook on success and then
// hands the same info to the wrapped Roar.Callback, on success and on error alike.
namespace Roar
{
	public delegate void Callback<T>(CallbackInfo<T> info);

	public class CallbackInfo<T>
	{
		public T data;
		public int code;
		public string msg;

		public CallbackInfo(T data, int code, string msg)
		{
			this.data = data;
			this.code = code;
			this.msg = msg;
		}
	}
}

namespace ZWebAPI
{
	/// <summary>Receiver of a web API answer, as the scripts call takes it.</summary>
	public interface Callback<T>
	{
		void OnSuccess(Roar.CallbackInfo<T> info);
		void OnError(Roar.CallbackInfo<T> info);
	}
}

public class CBBase<T> : ZWebAPI.Callback<T>
{
	protected Roar.Callback<T> cb;

	public CBBase(Roar.Callback<T> in_cb)
	{
		cb = in_cb;
	}

	/// <summary>Hook for subclasses, run on success before the callback gets the info.</summary>
	public virtual void HandleSuccess(Roar.CallbackInfo<T> info)
	{
	}

	public void OnSuccess(Roar.CallbackInfo<T> info)
	{
		HandleSuccess(info);
		if (cb != null)
			cb(info);
	}

	public void OnError(Roar.CallbackInfo<T> info)
	{
		if (cb != null)
			cb(info);
	}
}
