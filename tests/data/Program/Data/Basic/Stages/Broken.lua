-- A stage whose maze fails to generate.
function stage.GenerateMaze(seed)
	error("broken on purpose")
end
