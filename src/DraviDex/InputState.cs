namespace DraviDex {
	/*
	 * Which login field the on-screen keyboard is typing into
	*/
	public enum InputState {
		none,
		name,
		pwd
	}
}
