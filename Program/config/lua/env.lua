-- Settings read by Sc.Env, Sc.Menu and Sc.LogWriter.
sc = {
	window = { screen_width = 1600, screen_height = 900, full_screen_mode = false },
	gui = { font_size = 16 },
	menu = { left_width = 420, right_width = 420 },
	LogWriter = { enable_debug_message = false, enable_warning_message = true },
}
