-- The walker's local VM: cs.assist:CopyTo pastes the world's walker table into this one.
walker = {}
