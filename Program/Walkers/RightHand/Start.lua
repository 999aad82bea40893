-- RightHand: keeps its right hand on the wall, opening doors with the keys it carries.
return true
