-- Returns this round's action and its object, from what the walker sees (map: x right, y ahead).
local function open(x, y) return map:CanEnter(x, y) and not map:IsProwler(x, y) end
local has_key = inv:GetItemCount("key") > 0

if map:Get(0, 1) == "D" and has_key then return "UseItem", "key" end
if (his.prev_action == "TurnRight" or his.prev_action == "UseItem") and open(0, 1) then return "MoveForward" end
if open(1, 0) or (map:Get(1, 0) == "D" and has_key) then return "TurnRight" end
if open(0, 1) then return "MoveForward" end
return "TurnLeft"
