-- Returns a number where an action name belongs.
return 1
