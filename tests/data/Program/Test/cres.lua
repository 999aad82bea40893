cfg = { window = { screen_width = 800, title = "t" }, n = 2.5, i = 3, s = "x", b = true, list = { "a", "b" } }
ui = { menu = { name = "m" } }
function ui.menu:open(a) return self.name .. a end
function add(a, b) return a + b end
function fail() error("failed on purpose") end
return "loaded"
