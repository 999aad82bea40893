theme = {}
function theme.Init() return true end
function theme.Term() return true end
