-- Basic: walk the maze to the goal G. A key k opens a door D; stepping onto a prowler M fails.
rule = {
	mapchip = {
		-- Header: the walker view's marks (column 1 on); each row: a maze chip, then what each mark shows.
		convert_table = {
			"/*@",
			"...",
			"###",
			"GGG",
			"kkk",
			"DDD",
			"MMM",
			"???",
		},
	},
	item_table = {
		key = { mapchip = "k", pickup = ".", usable = "D" },
	},
	control = {
		enable_use_item_control = true,
		enable_other_control = true,
		preset_buttons = {
			{
				{ label = "Left", action = "TurnLeft" },
				{ label = "Forward", action = "MoveForward" },
				{ label = "Right", action = "TurnRight" },
			},
		},
	},
}

function rule.QuestInit()
	walker = {
		enterable_mapchip = ".GkM",
		prowler_mapchip = "M",
		view = { "***", "*@*", "***" },
		inventory = {},
		actions = {},
	}
	return true
end
