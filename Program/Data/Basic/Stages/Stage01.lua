-- Stage01: a walled room with pillars drawn from the seed, the key at the bottom left and the
-- goal behind a door at the bottom right. The walker starts at the top left, facing south.
local W, H = 9, 7
local AHEAD = { [0] = { 0, -1 }, { 1, 0 }, { 0, 1 }, { -1, 0 } }

function stage.GenerateMaze(seed)
	stage.maze = {}
	stage.walker = { pos = {} }
	local map = cs.maze:CreateBlankMazemap(W, H, ".", "#")
	if map == nil then return false end
	local rnd = cs.assist:CreateRandom(seed)
	for y = 2, H - 3, 2 do
		for x = 2, W - 3, 2 do
			if rnd:Next(2) == 0 then map:Set(x, y, "#") end
		end
	end
	map:Set(1, H - 2, "k")
	map:Set(2, 1, "M")
	map:Set(W - 3, H - 2, "#")
	map:Set(W - 2, H - 3, "D")
	map:Set(W - 2, H - 2, "G")
	return cs.walker:SetPos(1, 1, 2)
end

function stage.QuestStart()
	log:Message("quest start: seed=" .. config.stage_seed)
	return true
end

-- Each round the walker sees its surroundings and its tables are copied to the local VM.
function stage.RoundSetup()
	walker.actions = { MoveForward = true, TurnLeft = true, TurnRight = true, UseItem = cs.walker.inventory:GetNameListTable() }
	return cs.walker:UpdateWalkermap() and cs.assist:CopyTo("walker")
end

function stage.RoundJudge(situation)
	local judge = state:Get("judge")
	local chip = cs.walker.current_mapchip
	if chip == "G" then judge:Set("clear") end
	if cs.maze:IsProwler(chip) then judge:Set("failure") end
	return true
end

function stage.RoundAction(act, obj)
	if act == "MoveForward" then
		if cs.walker:MoveForward(1) then
			local chip = cs.maze:GetMazemap():Get(cs.walker.x, cs.walker.y)
			local item = cs.items:GetItemByMapchip(chip)
			if item ~= nil then
				cs.walker.inventory:Add(item.name, 1)
				cs.walker:SetMapchip(item.pickuped_mapchip)
			end
		end
	elseif act == "TurnLeft" then
		cs.walker:TurnLeft()
	elseif act == "TurnRight" then
		cs.walker:TurnRight()
	elseif act == "UseItem" then
		local item = cs.items:GetItemByName(obj or "")
		local ahead = AHEAD[cs.walker.d]
		local x, y = cs.walker.x + ahead[1], cs.walker.y + ahead[2]
		local map = cs.maze:GetMazemap()
		if item ~= nil and cs.walker.inventory:GetItemCount(item.name) > 0 and item:IsUsable(map:Get(x, y)) then
			map:Set(x, y, ".")
			cs.walker.inventory:Consume(item.name, 1)
		end
	else
		return false
	end
	return true
end

function stage.RoundNext()
	return true
end

function stage.QuestStop()
	log:Message("quest stopped")
	return true
end

function stage.QuestClear()
	log:Message("quest clear")
	return true
end

function stage.QuestFailure()
	log:Message("quest failure")
	return true
end
