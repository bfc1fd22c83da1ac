// Stand-in for the bike controller SDK's device: raises its events from what the host feeds in.
using System;

public class BGDevice
{
	public delegate void BoolDelegate(bool value);

	// Velocity is taken as metres per second; a step is counted each time the distance pedalled passes another metre.
	const float Stride = 1f;
	static BGDevice device;

	public event Action<bool, int> EvtButton;
	public event Action<float> EvtStep;
	public event Action<float> EvtVelocity;
	public event BoolDelegate EvtConnection;

	/// <summary>Hardware version reported by controllerVersion (1 or 2).</summary>
	public int version = 1;
	bool connected;
	float velocity;
	double pedalled;

	public static BGDevice instance() { return device ?? (device = new BGDevice()); }

	public static implicit operator bool(BGDevice d) { return (object)d != null; }

	public bool isConnected() { return connected; }

	public int controllerVersion() { return version; }

	/// <summary>Host: connects or disconnects the controller.</summary>
	public void SetConnected(bool on)
	{
		if (on == connected)
			return;
		connected = on;
		if (EvtConnection != null)
			EvtConnection(on);
	}

	/// <summary>Host: the velocity held until changed.</summary>
	public void SetVelocity(float v) { velocity = v; }

	/// <summary>Host: presses or releases button INDEX (numbered from 1).</summary>
	public void PressButton(int index, bool down)
	{
		if (EvtButton != null)
			EvtButton(down, index);
	}

	/// <summary>Host, once a frame: reports the velocity and counts the steps and session metrics of DT seconds.</summary>
	public void Tick(float dt)
	{
		if (EvtVelocity != null)
			EvtVelocity(velocity);
		if (velocity <= 0)
			return;
		pedalled += velocity * dt;
		int steps = 0;
		for (; pedalled >= Stride; pedalled -= Stride)
			steps++;
		BGUser.AddActivity(velocity * dt, dt, steps);
		for (int i = 0; i < steps; i++)
			if (EvtStep != null)
				EvtStep(velocity);
	}
}
