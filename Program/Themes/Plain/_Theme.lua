-- Plain: a blank walker sprite, a step sound and one BGM track.
theme = {}

function theme.Init()
	local ok = cs.sprite:LoadModel("walker")
		and cs.sprite:CreateObject("walker", "walker") ~= nil
		and cs.se:Load("step", "step.wav", 1.0)
		and cs.bgm:Load("bgm.wav", 0.8)
	if not ok then return false end
	cs.sprite:GetObject("walker"):Show()
	cs.camera:SetOrthographic()
	cs.bgm:Play()
	return true
end

function theme.Term()
	cs.bgm:FreeAll()
	cs.se:FreeGroup("DefaultGroup")
	cs.sprite:DestroyObjectGroup("DefaultGroup")
	cs.sprite:FreeModelGroup("DefaultGroup")
	return true
end
