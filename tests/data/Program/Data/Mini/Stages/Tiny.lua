function stage.GenerateMaze(seed) return true end
