cfg = { i = 3, s = "x" }
ui = { menu = { name = "m" } }
function ui.menu:open(a) return self.name .. a end
function add(a, b) return a + b end
function fail() error("failed on purpose") end
