rule = {}
function rule.QuestInit() return true end
