using System;

// c++ style nullable definition for c# class. uses implicit cast and logical operation only if.
public class Nullable {
	public static implicit operator Boolean(Nullable o) { return o != null; }
}
